/*
 * Exposes a remote WCF application service to COM clients: each COM-callable method converts its
 * Variant-style object arguments into the arrays the service contract expects, forwards the call
 * through the channel held in com, and turns service errors into COMException. Set_Appserver must
 * run first, because it builds the channel and remembers the server and service names.
 * ProgramLogin then records the login payload, so that later calls can rebuild the channel and log
 * in again through InicializaServer. AS_ApplyUpdates, AS_GetRecords and EjecutarSQL retry once
 * after both communication errors and timeouts. AS_DataRequest, AS_GetProviderNames, AS_GetParams
 * and AS_RowRequest retry only after communication errors. The remaining methods only report the
 * failure to the caller.
 */
using ComBridge.ServiceReference;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace ComBridge
{
    /// <summary>
    /// Early-bound COM interface for the operations outside IAppServer. The fixed GUID and the
    /// order of the members are what compiled COM clients bind to, so changing either one breaks
    /// callers that were built against it.
    /// </summary>
    [Guid("89ACDA0E-4D4D-4C93-B0AD-E032D8178359")]
    [ComVisible(true)]
    public interface IAppServerComAdapter
    {
        void Set_Appserver(string servidor, string servicio);
        /// <summary>
        /// Returns the service's status code. The adapter itself returns 1 for a communication or
        /// timeout failure, and InicializaServer treats 1 as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
    /// <summary>
    /// AutoDual exposes every public member of the class to COM, including the IAppServer methods.
    /// The ProgId lets late-bound clients create the adapter by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("77ADB3B8-24C5-443C-9F8D-9029E1E57587")]
    [ComVisible(true)]
    [ProgId("KNmIcspbBD.KNmIcspb")]
    public class AppServerComAdapter : ComBridge.IAppServerComAdapter, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy that every call goes through. It stays null until Set_Appserver runs. A
        /// call made before that fails with a NullReferenceException, which the general catch of
        /// each method rethrows as a COMException.
        /// </summary>
        private ComBridge.ServiceReference.IRemoteAppService com;
        /*variables para renegociar la conexion*/
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Server and service names kept by Set_Appserver, so InicializaServer can rebuild the same
        /// channel.
        /// </summary>
        string g_servidor;
        string g_servicio;
        /// <summary>
        /// Inactivity text shown to the user in place of the exception message for timeouts and, in
        /// several methods, for communication errors. It is appended to the exception type name,
        /// sometimes directly and sometimes after two spaces.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// COM creation needs a public parameterless constructor. No channel exists until
        /// Set_Appserver is called.
        /// </summary>
        public AppServerComAdapter()
        {
        }
        /// <summary>
        /// Rebuilds the channel from the stored names, then sends the stored login again. A result
        /// of 1 becomes a COMException carrying the error text. That includes the case where
        /// ProgramLogin itself hits a communication error, so a failed reconnect surfaces as a COM
        /// error and is not retried.
        /// </summary>
        void InicializaServer()
        {

            Set_Appserver(g_servidor, g_servicio);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                System.Runtime.InteropServices.COMException myexc = new System.Runtime.InteropServices.COMException(g_Txterror);
                throw myexc;
            }
        }
        public void Set_Appserver(string servidor, string servicio)
        {
            g_servidor = servidor;
            g_servicio = servicio;
            // The new proxy replaces com, so every later call, including retries, uses this
            // channel.
            com = new ServiceWrapper<IRemoteAppService>(servidor, servicio).Channel;
        }
        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Forwards the update. A null result is mapped to DBNull.Value, so the COM client receives
        /// a null Variant and not an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object lObject;
            try
            {
                lObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lObject == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return lObject;
                }

            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch has to stay
                // before the CommunicationException catch. Otherwise server-reported faults would
                // trigger a reconnect, and the compiler would reject the later catch as
                // unreachable.
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {
                // One reconnect and one retry. An exception thrown here is not caught by the
                // sibling catch blocks, so a second failure reaches the COM caller without being
                // wrapped.
                InicializaServer();
                lObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lObject == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return lObject;
                }
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                lObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lObject == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return lObject;
                }
            }
            catch (Exception ex)
            {
                // The type name and the message are joined with no separator, for example
                // "System.InvalidCastException" followed directly by the cast message.
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + ex.Message);
                throw myexc;
            }

        }
        /// <summary>
        /// Normalizes the COM arguments. A null CommandText becomes "". A DBNull Params becomes ""
        /// and is then wrapped. Any value that is not an array is wrapped in a one-element array,
        /// so Params = 5 is sent as {5} and DBNull is sent as {""}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] lparams;
            if ((Params is object[]) && !(Params is DBNull))
            {
                lparams = (object[])Params;
            }
            else
            {
                lparams = new object[1];
                lparams[0] = Params;
            }
            object lObject;
            try
            {

                // The service may replace lparams through ref, but that result is never copied
                // back: Params is set to "" after the call, so the caller always sees an empty
                // string.
                lObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lparams, ref OwnerData);
                Params = "";
                return lObject;
            }
            catch (FaultException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {

                // Same single reconnect-and-retry as AS_ApplyUpdates, reusing the normalized
                // lparams and CommandText.
                InicializaServer();
                lObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lparams, ref OwnerData);
                Params = "";
                return lObject;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                lObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lparams, ref OwnerData);
                Params = "";
                return lObject;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + ex.Message);
                throw myexc;
            }

        }
        /// <summary>
        /// DBNull becomes {""}. Any other value is cast to object[] before the try, so a non-array
        /// argument throws InvalidCastException straight to the COM caller without being wrapped.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lData;
            if (!(Data is DBNull))
            {
                lData = (object[])Data;
            }
            else
            {
                lData = new object[1];
                lData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, lData);

            }
            catch (FaultException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {
                // Only communication errors get a reconnect and a retry here. Timeouts fall
                // through to the inactivity message below.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lData);
            }
            catch (TimeoutException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + Message);
                throw myexc;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + ex.Message);
                throw myexc;
            }

        }
        /// <summary>
        /// Same error policy as AS_DataRequest: a server fault passes on its own message, a
        /// communication error leads to one reconnect and retry, and a timeout reports the
        /// inactivity text.
        /// </summary>
        public object AS_GetProviderNames()
        {

            try
            {
                return com.AS_GetProviderNames();

            }
            catch (FaultException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + Message);
                throw myexc;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + ex.Message);
                throw myexc;
            }

        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                // OwnerData is passed by ref, so any value the service writes back reaches the COM
                // caller directly.
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (FaultException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + Message);
                throw myexc;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + ex.Message);
                throw myexc;
            }

        }
        /// <summary>
        /// Row is forwarded without any normalization, unlike the Data argument of AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + Message);
                throw myexc;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + ex.Message);
                throw myexc;
            }
        }
        /// <summary>
        /// Params and OwnerData go through unchanged by ref. No reconnect is attempted: a
        /// communication error becomes a COMException with its raw message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (TimeoutException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + Message);
                throw myexc;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + ex.Message);
                throw myexc;
            }
        }

        /// <summary>
        /// Stores the payload before calling, so InicializaServer can send it again even when this
        /// attempt fails. Communication errors and timeouts are returned as code 1 with the message
        /// in p_txtError instead of being thrown, which is the contract InicializaServer checks.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Al intentar reconectar, debo saver los parametros que se usaron la proxima vez.
                g_data_in = p_data_in;

                // The cast sits inside the try, so an argument that is not an array ends in the
                // general catch and becomes a COMException with only the cast message.
                object[] lpData_in = (object[])p_data_in;
                object[] lpData_out;
                var lint = com.ProgramLogin(lpData_in, out lpData_out, out p_txtError);
                p_data_out = lpData_out;
                return lint;
            }
            catch (FaultException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {
                // On failure the output is a boxed 0, not an array, so callers should check the
                // return code before reading p_data_out.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.Message);
                throw myexc;
            }
        }

        /// <summary>
        /// DBNull becomes {""}. The cast of any other value happens before the try, so a non-array
        /// argument raises an unwrapped InvalidCastException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lData;
            if (pDataIN is DBNull)
            {
                lData = new object[1];
                lData[0] = "";
            }
            else
            {
                lData = (object[])pDataIN;
            }
            try
            {
                object[] lData_out;
                var lint = com.Generic(lData, out lData_out);
                pDataOUT = lData_out;
                return lint;
            }
            catch (FaultException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {
                // Generic never reconnects. Communication errors and timeouts both surface as the
                // type name joined directly to the inactivity text.
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + Message);
                throw myexc;
            }
            catch (TimeoutException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + Message);
                throw myexc;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + ex.Message);
                throw myexc;
            }
        }

        /// <summary>
        /// Returns the service's date. From here on, the messages separate the type name from the
        /// text with two spaces.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + Message);
                throw myexc;
            }
            catch (TimeoutException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + Message);
                throw myexc;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + ex.Message);
                throw myexc;
            }
        }

        /// <summary>
        /// No retry. A communication error or a timeout is shown as the inactivity text, so the
        /// caller is expected to log in again.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + Message);
                throw myexc;
            }
            catch (TimeoutException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + Message);
                throw myexc;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + ex.Message);
                throw myexc;
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // A non-array argument fails inside the try and is reported as, for example,
                // "System.InvalidCastException  " followed by the cast message.
                object[] lPrograma = (object[])pArrPrograma;
                object[] pData;
                com.BuscarPathProgramaArreglo(lPrograma, pStParams, pStTipUsua, pStCodUsua, out pData);
                // The out array is handed back to COM as an object, which marshals as a Variant
                // array.
                pDataOUT = pData;
            }
            catch (FaultException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + Message);
                throw myexc;
            }
            catch (TimeoutException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + Message);
                throw myexc;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + ex.Message);
                throw myexc;
            }
        }

        /// <summary>
        /// Same no-retry error policy as ActualizarSalidas. The service's integer result is
        /// returned unchanged.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] lData = (object[])pDataIN;
                return com.GenerarRMT(lData);
            }
            catch (FaultException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + Message);
                throw myexc;
            }
            catch (TimeoutException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + Message);
                throw myexc;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + ex.Message);
                throw myexc;
            }
        }

        /// <summary>
        /// The payload must be an object array. Anything else becomes a COMException through the
        /// general catch.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] lData = (object[])pDataIN;
                com.AsignaEmpresa(lData);
            }
            catch (FaultException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + Message);
                throw myexc;
            }
            catch (TimeoutException ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + Message);
                throw myexc;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + ex.Message);
                throw myexc;
            }
        }

        /// <summary>
        /// Both communication errors and timeouts trigger one reconnect and a retry. pStError and
        /// pDataOUT then come from the retried call.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] pData;
                object[] lData = (object[])pDataIN;
                var lint = com.EjecutarSQL(lData, out pData, out pStError);
                pDataOUT = pData;
                return lint;
            }
            catch (FaultException ex)
            {
                System.Runtime.InteropServices.COMException myexc;
                myexc = new COMException(ex.Message);
                throw myexc;
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object[] rData;
                // pDataIN is cast again because lData is scoped to the try block. The retry
                // therefore sends the same payload.
                object[] lDataIN = (object[])pDataIN;
                var lint = com.EjecutarSQL(lDataIN, out rData, out pStError);
                pDataOUT = rData;
                return lint;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object[] rData;
                object[] lDataIN = (object[])pDataIN;
                var lint = com.EjecutarSQL(lDataIN, out rData, out pStError);
                pDataOUT = rData;
                return lint;
            }
            catch (Exception ex)
            {
                System.Runtime.InteropServices.COMException myexc = new COMException(ex.GetType().FullName + "  " + ex.Message);
                throw myexc;
            }
        }

        /// <summary>
        /// Releases the channel if one was ever created.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Closing a faulted WCF channel throws, so a faulted channel is aborted and any
                // other state is closed gracefully. The cast assumes the proxy also implements
                // IClientChannel, as WCF channel proxies do.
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
