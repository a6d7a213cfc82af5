// Stand-in for the Kactus application server, which is not available here: a WCF ServiceHost for the
// contract KIgGruinBD.ServiceReference.IKIgGruinWCF on net.tcp://localhost:{port}/IKIgGruinWCF.
// Each answer is computed from what the call sent; the MIDAS providers are in-memory tables of rows.
// A data packet (Delta, the records) is UTF-8 text, one row a line. Mono's WCF passes no operation's
// ServiceKnownType to its serializer, so every answer typed object is a string, a number or a byte[].
using KIgGruinBD.ServiceReference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace KIgGruinServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusServer : IKIgGruinWCF
    {
        static readonly Dictionary<string, List<string>> Tables = new Dictionary<string, List<string>>();
        static readonly List<string> Salidas = new List<string>();
        string usuario;
        object empresa = "";

        public static ServiceHost Open(int port)
        {
            // Mono's TcpChannelListener can miss a connection that comes just as it starts to wait for one, and then
            // takes it only when that wait ends, after ReceiveTimeout. NetTcpBinding's transaction-flow listener keeps
            // that at 10 minutes whatever the binding says; without it the wait is the binding's 2 s.
            CustomBinding binding = new CustomBinding(new NetTcpBinding(SecurityMode.Transport)) { ReceiveTimeout = TimeSpan.FromSeconds(2) };
            binding.Elements.Remove<TransactionFlowBindingElement>();
            ServiceHost host = new ServiceHost(typeof(KactusServer));
            host.AddServiceEndpoint(typeof(IKIgGruinWCF), binding,
                "net.tcp://localhost:" + port + "/" + typeof(IKIgGruinWCF).Name);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("Kactus stand-in listening on " + host.Description.Endpoints[0].Address);
            Console.ReadLine();
            host.Close();
        }

        void LoggedIn()
        {
            if (usuario == null) throw new FaultException("Sesión sin ingreso: ejecute ProgramLogin");
        }

        List<string> Table(string ProviderName)
        {
            LoggedIn();
            if (string.IsNullOrEmpty(ProviderName)) throw new FaultException("Proveedor vacío");
            if (!Tables.ContainsKey(ProviderName)) Tables[ProviderName] = new List<string>();
            return Tables[ProviderName];
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario vacío";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (Tables) Table(ProviderName).AddRange(Encoding.UTF8.GetString((byte[])Delta).Split('\n'));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string[] rows;
            lock (Tables) rows = Table(ProviderName).Take(Count < 0 ? int.MaxValue : Count).ToArray();
            RecsOut = rows.Length;
            return Encoding.UTF8.GetBytes(string.Join("\n", rows));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            lock (Tables) Table(ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            LoggedIn();
            lock (Tables) return string.Join(",", Tables.Where(t => t.Value.Count > 0).Select(t => t.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (Tables) return Table(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (Tables) Table(ProviderName);
            return RequestType + ":" + Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Tables) Table(ProviderName);
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pDataIN.Concat(new[] { empresa }).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            LoggedIn();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            LoggedIn();
            lock (Salidas)
            {
                Salidas.Add(pStCodProg);
                Console.WriteLine("Salidas: " + string.Join(",", Salidas));
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            LoggedIn();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            LoggedIn();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            LoggedIn();
            pDataOUT = pDataIN;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            return pDataIN.Length - 1;
        }
    }
}
