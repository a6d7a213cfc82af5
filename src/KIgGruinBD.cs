using KactusDiscovery;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KIgGruinBD
{
    [ComVisible(true)]
    [Guid("FA3090D7-A7FB-4810-96C1-8286304BF812")]
    public interface IKIgGruin
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);        
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
namespace KIgGruinBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("82061706-96A0-48E1-ACAC-6BA777F3DC1F")]
    [ProgId("KIgGruinBD.KIgGruin")]
    public class KIgGruin : IKIgGruin, Midas.IAppServer, IDisposable
    {
        string Message = "Su Sesión ha expirado, por favor ingrese nuevamente";
        ServiceReference.IKIgGruinWCF com;
        private Object g_data_in, g_data_out;
        private String g_Txterror;
        private String g_host, g_port;
        public KIgGruin()
        {
        }

        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
                throw new COMException(g_Txterror);
            }
        }

        #region Funciones BD

        public Object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Object result;
            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value; else return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) //Classe para tratar Connection refused
            {
                InicializaServer(); result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value; else return result;
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref Object Params, ref Object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";

            object[] ldataparams;

            if (Params is object[] && !(Params is DBNull)) ldataparams = (object[])Params; else
            {
                ldataparams = new object[1];
                ldataparams[0] = Params;
            }
            Object result;

            try
            {
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ldataparams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) //Connection refused
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ldataparams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] ldataparams;
            if (!(Data is DBNull)) ldataparams = (object[])Data; else
            {
                ldataparams = new object[1];
                ldataparams[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, ldataparams);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) //Connection refused
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, ldataparams);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) //Connection refused
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) //Connection refused
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) //Connection refused
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException) //Connection refused
            {
                InicializaServer();
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region Funciones generales

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] ldataParam = (object[])p_data_in;
                object[] p_data_out2;
                int result = com.ProgramLogin(ldataParam,out p_data_out2 ,out p_txtError);
                p_data_out = p_data_out2;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException comEx)
            {
                throw new COMException(comEx.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }

        }

        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] lArgumentos;
            if (pDataIN is DBNull) { lArgumentos = new object[1]; lArgumentos[0] = ""; }else
            lArgumentos = (Object[])pDataIN;

            object[] lDataOut;
            int lResult;
            try
            {
                lResult = com.Generic(lArgumentos, out lDataOut);
                pDataOUT = lDataOut;
                return lResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                lResult = com.Generic(lArgumentos, out lDataOut);                
                pDataOUT = lDataOut;
                return lResult;
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.BuscarFechaServidor();
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                com.ActualizarSalidas(pStCodProg);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUT2;

                Object[] lArgumentos = (Object[])pArrPrograma;

                com.BuscarPathProgramaArreglo(lArgumentos,pStParams,pStTipUsua,pStCodUsua,out pDataOUT2);
                pDataOUT = pDataOUT2;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                object[] pDataOUT2;

                Object[] lArgumentos = (Object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(lArgumentos, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                pDataOUT = pDataOUT2;
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            object[] lArgumentos;
            int lResult;
            try
            {
                lArgumentos =(object[]) pDataIN;
                lResult = com.GenerarRMT(lArgumentos);

                return lResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                lArgumentos = (object[])pDataIN;
                lResult = com.GenerarRMT(lArgumentos);

                return lResult;
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            object[] lArgumentos;
            try
            {
                lArgumentos = (object[])pDataIN;
                com.AsignaEmpresa(lArgumentos);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                lArgumentos = (object[])pDataIN;
                com.AsignaEmpresa(lArgumentos);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] lArgumentos;
            object[] pDataOUTLoc;
            int lResult;
            try
            {
                lArgumentos = (object[])pDataIN;
                lResult = com.EjecutarSQL(lArgumentos, out pDataOUTLoc, out pStError);
                pDataOUT = pDataOUTLoc;
                return lResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                lArgumentos = (object[])pDataIN;
                lResult = com.EjecutarSQL(lArgumentos, out pDataOUTLoc, out pStError);
                pDataOUT = pDataOUTLoc;
                return lResult;
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKIgGruinWCF>(host, port).Channel;

        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
namespace KIgGruinBD.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKIgGruinWCF", SessionMode = System.ServiceModel.SessionMode.Required)]
    public interface IKIgGruinWCF
    {
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKIgGruinWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/AS_GetRecords", ReplyAction = "http://kactus/IKIgGruinWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/AS_DataRequest", ReplyAction = "http://kactus/IKIgGruinWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKIgGruinWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/AS_GetParams", ReplyAction = "http://kactus/IKIgGruinWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/AS_RowRequest", ReplyAction = "http://kactus/IKIgGruinWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/AS_Execute", ReplyAction = "http://kactus/IKIgGruinWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/ProgramLogin", ReplyAction = "http://kactus/IKIgGruinWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/Generic", ReplyAction = "http://kactus/IKIgGruinWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKIgGruinWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKIgGruinWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKIgGruinWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/GenerarRMT", ReplyAction = "http://kactus/IKIgGruinWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKIgGruinWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKIgGruinWCF/EjecutarSQL", ReplyAction = "http://kactus/IKIgGruinWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
