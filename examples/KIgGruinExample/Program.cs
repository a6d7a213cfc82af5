// Does the part of the Delphi MIDAS client (the COM host): creates KIgGruin and calls it.
// Usage: KIgGruinExample.exe host port user password
using KIgGruinBD;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace KIgGruinExample
{
    class Program
    {
        static int Main(string[] args)
        {
            // Created outside the try so the finally block can always dispose it, even when a call
            // throws.
            KIgGruin server = new KIgGruin();
            try
            {
                // Arguments are host, port, user and password in that order, and the connection
                // target is set before any other call.
                server.Set_Appserver(args[0], args[1]);
                object dataOut, ownerData = null, parametros = DBNull.Value;
                string error;
                int result = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + result + " " + (result == 0 ? ((object[])dataOut)[0] : error));
                if (result != 0) return 1;

                server.AsignaEmpresa(new object[] { "EMP01" });
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

                int errores, registros;
                // The Delta is UTF-8 text with one row per line, so this adds the two rows Ana and
                // Luis to Empleados.
                server.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("Ana\nLuis"), 0, out errores, ref ownerData);
                // Count -1 asks for every row, which come back as the same newline-separated UTF-8
                // text.
                byte[] filas = (byte[])server.AS_GetRecords("Empleados", -1, out registros, 0, "", ref parametros, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + registros + " " + Encoding.UTF8.GetString(filas).Replace("\n", ", "));

                // The array holds the statement followed by its parameter values, so the result
                // counts the parameters, here 1.
                result = server.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS WHERE ID = :ID", 7 }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + result + " " + string.Join(" | ", (object[])dataOut));
                return 0;
            }
            catch (COMException ex)
            {
                // Server faults and connection failures reach the client as COMException.
                Console.WriteLine("COMException: " + ex.Message);
                return 1;
            }
            finally
            {
                server.Dispose();
            }
        }
    }
}
