/*
 * Exercises each KIgGruin call against a KactusServer hosted in the same process and checks
 * answers computed from what each call sent. xUnit builds a new instance for each test, so the
 * field initializer opens a host before every test and Dispose closes it afterwards. Most tests
 * log in through Conectar first, because the server rejects calls from a session that has not run
 * ProgramLogin. Provider tables are static on the server, so rows written by one test stay there
 * for later tests in the same process.
 */
using KIgGruinServer;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using Xunit;

namespace KIgGruinBD.Tests
{
    // Each test hosts its own stand-in Kactus server on the loopback port of KIGGRUIN_TEST_PORT (default 8091):
    // Mono's TcpChannelListener can lose a connection that it accepts while it is closing another session.
    public class KIgGruinTests : IDisposable
    {
        /// <summary>
        /// Taken from KIGGRUIN_TEST_PORT, or 8091 when it is unset. A non-numeric value makes
        /// int.Parse throw when the class is first used, which fails every test.
        /// </summary>
        static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("KIGGRUIN_TEST_PORT") ?? "8091");
        readonly ServiceHost host = KactusServer.Open(Port);

        /// <summary>
        /// Closing the host after each test frees the port for the next instance's host.
        /// </summary>
        public void Dispose() { host.Close(); }

        /// <summary>
        /// Returns a client connected to the local host and logged in as ana. The Assert fails the
        /// test at once if login does not answer 0, and the caller owns and disposes the returned
        /// object.
        /// </summary>
        static KIgGruin Conectar()
        {
            KIgGruin server = new KIgGruin();
            server.Set_Appserver("localhost", Port.ToString());
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            return server;
        }

        [Fact]
        public void ProgramLogin_LogsInOrGivesTheServerReason()
        {
            using (KIgGruin server = new KIgGruin())
            {
                server.Set_Appserver("localhost", Port.ToString());
                object dataOut;
                string error;
                // An empty user name makes the server answer 1 with its reason in error, and the
                // same client can then log in successfully.
                Assert.Equal(1, server.ProgramLogin(new object[] { "", "secreto" }, out dataOut, out error));
                Assert.Equal("Usuario vacío", error);
                Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            }
        }

        [Fact]
        public void ProviderCalls_StoreAndAnswerRows()
        {
            using (KIgGruin server = Conectar())
            {
                int errores, registros;
                object owner = null, parametros = "";
                // The server returns null here, which reaches the caller as DBNull.Value, and the
                // three lines become three rows of Cargos.
                Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Cargos", Encoding.UTF8.GetBytes("Gerente\nAnalista\nAuxiliar"), 0, out errores, ref owner));
                Assert.Equal(0, errores);
                // Count 2 takes only the first two of the three rows, in insertion order, joined
                // again by a newline.
                byte[] filas = (byte[])server.AS_GetRecords("Cargos", 2, out registros, 0, "", ref parametros, ref owner);
                Assert.Equal(2, registros);
                Assert.Equal("Gerente\nAnalista", Encoding.UTF8.GetString(filas));
                Assert.Contains("Cargos", ((string)server.AS_GetProviderNames()).Split(','));
                // AS_GetParams answers the row count, 3, which holds only while no other test
                // writes to Cargos in this process.
                Assert.Equal(3, server.AS_GetParams("Cargos", ref owner));
                Assert.Equal("1:Gerente", server.AS_RowRequest("Cargos", "Gerente", 1, ref owner));
                Assert.Equal("a,b", server.AS_DataRequest("Cargos", new object[] { "a", "b" }));
                // The server stores CommandText into OwnerData, so the ref variable owner comes
                // back holding the statement.
                server.AS_Execute("Cargos", "DELETE FROM CARGOS", ref parametros, ref owner);
                Assert.Equal("DELETE FROM CARGOS", owner);
            }
        }

        [Fact]
        public void AsignaEmpresa_IsSeenThroughGeneric()
        {
            using (KIgGruin server = Conectar())
            {
                server.AsignaEmpresa(new object[] { "EMP01" });
                object dataOut;
                // Generic returns the input length, 2, and echoes the input with the company set
                // by AsignaEmpresa appended as its last element.
                Assert.Equal(2, server.Generic(new object[] { "NOMINA", 7 }, out dataOut));
                Assert.Equal(new object[] { "NOMINA", 7, "EMP01" }, (object[])dataOut);
            }
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServerClock()
        {
            using (KIgGruin server = Conectar())
            {
                // A one-minute window on each side allows for call latency, since both clocks
                // belong to the same machine.
                Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidas_ReachesTheServer()
        {
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            using (KIgGruin server = Conectar())
            {
                // The server prints the Salidas list to the console of this same process, so
                // output is captured here and the original writer is restored even if the call
                // throws.
                Console.SetOut(salida);
                try { server.ActualizarSalidas("NM001"); }
                finally { Console.SetOut(consola); }
            }
            Assert.Contains("NM001", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_AnswersOnePathPerProgram()
        {
            using (KIgGruin server = Conectar())
            {
                object paths;
                // Each program becomes pStTipUsua/pStCodUsua/program.exe, then a space and
                // pStParams, with one path per array element, in order.
                server.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-e 01", "A", "ana", out paths);
                Assert.Equal(new object[] { "A/ana/NM001.exe -e 01", "A/ana/NM002.exe -e 01" }, (object[])paths);
            }
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServerCount()
        {
            using (KIgGruin server = Conectar())
            {
                Assert.Equal(3, server.GenerarRMT(new object[] { "R1", "R2", "R3" }));
            }
        }

        [Fact]
        public void EjecutarSQL_AnswersOrGivesTheServerReason()
        {
            using (KIgGruin server = Conectar())
            {
                object dataOut;
                string error;
                object[] sentencia = { "SELECT * FROM EMPLEADOS WHERE ID = :ID AND AREA = :AREA", 7, "RH" };
                // The answer counts the elements after the statement, so three elements give 2,
                // and the data out echoes the input.
                Assert.Equal(2, server.EjecutarSQL(sentencia, out dataOut, out error));
                Assert.Equal(sentencia, (object[])dataOut);
                Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
                Assert.Equal("Sentencia SQL vacía", error);
            }
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            KIgGruin server = Conectar();
            server.Dispose();
            // After Dispose, the call fails with a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ServerFault_BecomesComExceptionWithTheServerText()
        {
            using (KIgGruin server = new KIgGruin())
            {
                server.Set_Appserver("localhost", Port.ToString());
                // Without ProgramLogin the server raises a fault, and its text arrives unchanged
                // as the COMException message.
                Assert.Equal("Sesión sin ingreso: ejecute ProgramLogin", Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);
            }
        }

        [Fact]
        public void DBNullArguments_AreWrapped()
        {
            using (KIgGruin server = Conectar())
            {
                object dataOut, owner = null, parametros = DBNull.Value;
                int registros;
                // The DBNull argument reaches the server as a one-element array holding an empty
                // string. Generic counts 1 and appends the session's still-empty company, which
                // gives two empty strings.
                Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "", "" }, (object[])dataOut);
                server.AS_GetRecords("Vacia", -1, out registros, 0, null, ref parametros, ref owner);
                // The DBNull Params is replaced too, so after the call the ref variable holds an
                // empty string.
                Assert.Equal("", parametros);
                Assert.Equal("", server.AS_DataRequest("Vacia", DBNull.Value));
            }
        }

        [Fact]
        public void CallAfterTheServerWentAway_BecomesComException()
        {
            KIgGruin server = Conectar();
            // Closing the host ends the session under the client. The next call fails with a
            // COMException carrying the session-expired text, and the Dispose after that still
            // completes.
            host.Close();
            Assert.Contains("Su Sesión ha expirado", Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);
            server.Dispose();
        }
    }
}
