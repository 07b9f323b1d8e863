/*
 * Exposes a WCF service to COM clients. The COM-facing methods adapt variant arguments to the
 * arrays the IKNmPstdfWCF contract expects, forward the call through the channel in com, and turn
 * WCF errors into COMException. Set_Appserver must run first, since it creates that channel and
 * stores the address and service name. ProgramLogin then stores its input so that a later
 * reconnect can replay the login. On CommunicationException or TimeoutException, some methods call
 * InicializaServer, which rebuilds the channel, logs in again and retries the call once; others
 * report the fixed session-timeout text in Message.
 */
using KactusDiscovery;
using KNmPstdfBD.ServiceReference;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmPstdfBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("14D36283-5DC5-4C2C-8596-17B73EC7FE29")]
    [ProgId("KNmPstdfBD.KNmPstdf")]
    public class KNmPstdf : IComServiceProxy, IAppServer, IDisposable
    {

        /// <summary>
        /// WCF channel to the service, and null until Set_Appserver runs. Any call made before that
        /// hits a NullReferenceException inside the try, and the general handler turns it into a
        /// COMException.
        /// </summary>
        IKNmPstdfWCF com;
        /// <summary>
        /// Input of the last ProgramLogin, kept so that InicializaServer can replay the login after
        /// the channel is rebuilt.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Output and error text of a replayed login. InicializaServer checks them to decide
        /// whether the reconnect worked.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Set by Set_Appserver and reused by InicializaServer whenever a new channel is made.
        /// </summary>
        string g_serverAddress;
        string g_serviceName;
        #region IAppServer Members
        /// <summary>
        /// Session-timeout text sent to COM clients when a call fails on the link and is not
        /// retried. It is appended directly after the exception type name, or after two spaces in
        /// the later methods.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// A service fault keeps its own message. A lost link or a timeout triggers a reconnect and
        /// one retry. Any other error becomes a COMException whose text is the type name followed
        /// by the message. An exception thrown by the retry leaves its catch block unwrapped,
        /// because sibling handlers do not catch it.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value, which COM interop passes as a null
                // variant instead of an empty one.
                return (retVal == null) ? DBNull.Value : retVal;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (retVal == null) ? DBNull.Value : retVal;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (retVal == null) ? DBNull.Value : retVal;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract needs a non-null command text, so a missing one is sent as an empty
            // string.
            if (CommandText == null) CommandText = "";
            // Params always goes out as an object[]. DBNull first becomes an empty string, and any
            // non-array value is wrapped, so Params = 5 is sent as {5} and DBNull as {""}.
            if (Params is DBNull) Params = "";
            object[] p;
            if(Params is object[])
                p = (object[])Params;
            else
            {
                p = new object[1];
                p[0] = Params;
            }

            try
            {
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                // The caller's Params is reset to an empty string after the call; values the
                // service returns through p are not copied back.
                Params = "";
                return retVal;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return retVal;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object retVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return retVal;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// The cast to object[] runs before the try, so a Data value that is neither DBNull nor an
        /// array raises InvalidCastException directly instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] p;
            if(!(Data is DBNull))
                p = (object[])Data;
            else
            {
                p = new object[1];
                p[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, p);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, p);
            }
            catch (TimeoutException ex)
            {
                // Unlike AS_ApplyUpdates and AS_GetRecords, a timeout here is not retried; the
                // client gets the session-timeout text instead.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Only a lost link is retried after reconnecting; a timeout reports the session-timeout
        /// text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// No retry happens here. A lost link ends in a COMException carrying the WCF message, and
        /// a timeout ends in one carrying the session-timeout text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region IComServiceProxy Members

        /// <summary>
        /// The input is stored before the cast so that InicializaServer can replay it. A lost link
        /// or a timeout does not throw. Instead it returns 0, sets p_data_out to the boxed int 0
        /// and puts the WCF message in p_txtError, and InicializaServer treats that shape as a
        /// failed reconnect. A non-array input fails the cast and comes back as a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] pDataNew = (object[])p_data_in;
                object[] _pDataOUT;
                // The contract returns a typed object[], so it is received into a local and then
                // assigned to the object out parameter that COM sees.
                int nResul = com.ProgramLogin(pDataNew, out _pDataOUT, out p_txtError);
                p_data_out = _pDataOUT;
                return nResul;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as {""}, and any other value must already be an object[]. Neither
        /// lost links nor timeouts are retried; both report the session-timeout text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lDataIN;
            if (pDataIN is DBNull)
            {
                lDataIN = new object[1];
                lDataIN[0] = "";
            }
            else
            {
                lDataIN = (object[])pDataIN;
            }
            try
            {
                object[] _pDataOUT;
                int nResul = com.Generic(lDataIN, out _pDataOUT);
                pDataOUT = _pDataOUT;
                return nResul;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The methods from here through AsignaEmpresa share one scheme. There is no retry, and the
        /// COMException text is the type name, two spaces, then either the session-timeout text or
        /// the original message.
        /// </summary>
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
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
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
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a non-array argument is reported through the
                // general handler as a COMException.
                object[] lDataIN = (object[])pArrPrograma;
                object[] _pDataOUT;
                com.BuscarPathProgramaArreglo(lDataIN, pStParams, pStTipUsua, pStCodUsua, out _pDataOUT);
                pDataOUT = _pDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] lDataIN = (object[])pDataIN;
                return com.GenerarRMT(lDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] lDataIN = (object[])pDataIN;
                com.AsignaEmpresa(lDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, both a lost link and a timeout reconnect and retry once. The input
        /// is cast again in each handler because the local from the try is out of scope there.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] lDataIN = (object[])pDataIN;
                object[] _pDataOUT;
                int nResul = com.EjecutarSQL(lDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return nResul;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] lDataIN = (object[])pDataIN; 
                object[] _pDataOUT;
                int nResul = com.EjecutarSQL(lDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return nResul;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] lDataIN = (object[])pDataIN; 
                object[] _pDataOUT;
                int nResul = com.EjecutarSQL(lDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return nResul;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #region Metodos Privados

        /// <summary>
        /// Metodo que se comunica con la capa de negocio para
        /// realizar la reconexion
        /// </summary>
        private void InicializaServer()
        {  
            // Rebuilding through Set_Appserver aborts the broken channel and opens a new
            // session-based one. The login stored by ProgramLogin is then replayed on it.
            Set_Appserver(g_serverAddress,g_serviceName);
            // A login result of 1, or the 0 with 0 as data that ProgramLogin returns on a lost link
            // or a timeout, is turned into a COMException carrying the login's error text. Any
            // other result lets the retry go ahead.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// The two values are kept so that later reconnects reuse them. Calling this again aborts
        /// the old channel before the new one is made.
        /// </summary>
        public void Set_Appserver(string serverAddress, string serviceName)
        {
            // Stored before the channel is built, so a later reconnect uses the same endpoint.
            g_serverAddress = serverAddress;
            g_serviceName = serviceName;
            // Abort, unlike Close, does not throw when the old channel is already faulted.
            if (com != null)
                ((ICommunicationObject)com).Abort();
            // The channel comes from a ServiceWrapper built for the same address and service name.
            // The casts to ICommunicationObject here and in Dispose rely on it being a WCF channel
            // object.
            com = new ServiceWrapper<IKNmPstdfWCF>(serverAddress, serviceName).Channel;
        }

        #endregion Metodos Privados

        #region IDisposable Members

        public void Dispose()
        {
            // Nothing needs releasing if Set_Appserver was never called.
            if (com != null)
            {
                ICommunicationObject ch = (ICommunicationObject)com;
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead;
                // otherwise Close ends the session in an orderly way.
                if (ch.State == CommunicationState.Faulted)
                {
                    ch.Abort();
                }
                else
                {
                    ch.Close();
                }
            }
        }

        #endregion
    }
}
