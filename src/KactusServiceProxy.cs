/*
 * Exposes a WCF service to COM clients: a COM class forwards each call, over a channel built by
 * Set_Appserver, to the matching service operation, turning COM values such as DBNull into the
 * object arrays the contract expects. Set_Appserver must run first, then ProgramLogin, whose input
 * is kept so that InicializaServer can rebuild the channel and log in again after a dropped
 * connection. Some calls retry once after such a reconnect; AS_ApplyUpdates and EjecutarSQL
 * reconnect without resending; the rest just report the error. Failures are mostly rethrown as
 * COMException, usually prefixed with the exception type name.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;
using KactusComBridge.ServiceReference;

namespace KactusComBridge
{
    /// <summary>
    /// AutoDual publishes every public member on the class interface, including the AS_ methods of
    /// Midas.IAppServer; the fixed GUID and ProgId are the identity COM clients look up, so
    /// changing them changes what clients bind to.
    /// </summary>
    [Guid("7311A0A0-96D4-4241-AEFD-A1F6F435FAAA")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KBpGapcaBD.KBpGapca")]
    [ComVisible(true)]
    public class KactusServiceProxy : IKactusServiceProxy, Midas.IAppServer, IDisposable
    {
        IKactusWcfService com;
        /// <summary>
        /// Fixed user-facing text appended to the exception type name when a communication or
        /// timeout error is reported; some methods join the two with two spaces, others with
        /// nothing, so "System.TimeoutException" may be followed directly by the text.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last login input, stored by ProgramLogin before the call is made and replayed by
        /// InicializaServer; g_data_out and g_Txterror only receive the replayed login's results.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Host and port given to Set_Appserver, reused to rebuild the channel on reconnect; both
        /// stay null if Set_Appserver was never called.
        /// </summary>
        string g_host;
        string g_port;


        /// <summary>
        /// Creates no channel: until Set_Appserver runs, com is null, and a call such as
        /// AS_GetProviderNames fails with NullReferenceException, which the general handler
        /// rethrows as a COMException starting with "System.NullReferenceException".
        /// </summary>
        public KactusServiceProxy()
        {
        }

        /// <summary>
        /// Rebuilds the channel and repeats the last login. A login result of 1, or a connection
        /// error in the login, is treated as failure and raised with its error text; any other
        /// result lets the caller retry its request once.
        /// </summary>
        private void InicializaServer()
        {
            // Rebuilding comes first because the old channel may be faulted and ProgramLogin uses
            // whatever com holds.
            Set_Appserver(g_host, g_port);

            // Passing g_data_in back through ProgramLogin also stores it again, so repeated
            // reconnects keep the same login data. A connection error answers 0 with 0 as the output.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                // A service fault during the replayed login escapes earlier, from ProgramLogin
                // itself, as its own COMException.
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// On a communication or timeout error the channel is rebuilt, but the update is not sent
        /// again, since the server may already have applied it: the client is told instead.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result = null;

            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop hands to the client
                // as a null variant rather than an empty one.
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                
                InicializaServer();

                // If the reconnect fails, InicializaServer's COMException carrying the login error
                // text is raised instead of this one.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            { 
                InicializaServer();

                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message );
            }

        }

        /// <summary>
        /// Normalises COM inputs before forwarding: a null command becomes an empty string and
        /// Params always travels as an object array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object result = null;
            
            if (CommandText == null)
            {
                CommandText = "";
            }
            
            // DBNull becomes "" and is then wrapped below, so the server receives { "" }; a
            // non-array value such as 5 becomes { 5 }, and an array passes through unchanged.
            if (Params is DBNull)
            {
                Params = "";
            }

            Object[] oParams; 
            if (Params is Object[])
            {
                oParams = (Object[])Params;
            }
            else
            {
                oParams = new Object[1];
                oParams[0] = Params;
            }

            try
            { 
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParams, ref OwnerData);

                // Whatever the service wrote back into oParams is not copied to the caller; on
                // success Params is always reset to an empty string.
                Params = "";

                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // After reconnecting, the same request is sent once more with the already
                // normalised arguments; if this retry fails, its exception leaves the method
                // unwrapped, because the sibling catch clauses do not cover exceptions thrown
                // inside a catch block.
                InicializaServer();

                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParams, ref OwnerData);

                Params = "";

                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParams, ref OwnerData);

                Params = "";

                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] oData;
            // The cast runs before the try, so a value that is neither DBNull nor an object array
            // raises InvalidCastException without the COMException wrapping used below.
            if (!(Data is DBNull))
            {
                oData = (Object[])Data;
            }
            else
            {
                oData = new Object[1];
                oData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, oData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Retried once after reconnecting; a failure in the retry propagates unwrapped.
                InicializaServer();

                return com.AS_DataRequest(ProviderName, oData);
            }
            catch (TimeoutException ex)
            {
                // Unlike a communication error, a timeout here neither reconnects nor retries.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message );
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest: on a communication error it reconnects and retries once,
        /// and on a timeout it reports without reconnecting.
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
            catch (CommunicationException )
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
                throw new COMException(ex.GetType().FullName + ex.Message );
            }
        }

        /// <summary>
        /// Follows the AS_GetProviderNames error handling, with OwnerData passed by reference to
        /// the service.
        /// </summary>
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
            catch (CommunicationException)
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
                throw new COMException(ex.GetType().FullName + ex.Message );
            }
        }

        /// <summary>
        /// Same reconnect-and-retry-once handling as AS_GetParams, with Row forwarded as given.
        /// </summary>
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
            catch (CommunicationException)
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
                throw new COMException(ex.GetType().FullName + ex.Message );
            }
        }

        /// <summary>
        /// Reports every error without reconnecting or retrying; a communication error keeps only
        /// its message, without the type name or the text in Message.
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

        /// <summary>
        /// Each call builds a new channel and aborts the previous one, which may be dead after a
        /// dropped connection. The values are kept for later reconnects.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            this.g_host = host;
            this.g_port = port;

            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }

            // Set_Appserver has no error handling, so a failure while building the channel reaches
            // the COM client as thrown, with host and port already stored.
            com = new ServiceWrapper<IKactusWcfService>(host, port).Channel;
        }
        
        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Forwards the login and keeps its input for later reconnects. A service fault or any
        /// other error is raised as COMException, but communication and timeout errors are returned
        /// instead: the result is 0, p_data_out is a boxed 0 rather than an array, and p_txtError
        /// holds the message.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                // Stored before the cast, so even input that is not an object array replaces the
                // saved login data; the cast failure is then rethrown as COMException.
                g_data_in = p_data_in;

                object[] oDataIn;
                oDataIn = (Object[])p_data_in;

                object[] oDataOut;
                int r = com.ProgramLogin(oDataIn, out oDataOut, out p_txtError);
                p_data_out = oDataOut;

                return r;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // InicializaServer detects this boxed 0 to treat a failed reconnect as an error,
                // since a return value of 0 alone does not mark failure there.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out =  0;
                p_txtError = ex.Message;

                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] oDataIn;
            // DBNull becomes { "" }; any other value is cast outside the try, so a non-array
            // raises InvalidCastException unwrapped.
            if (pDataIN is DBNull)
            {
                oDataIn = new Object[1];
                oDataIn[0] = "";
            }
            else
            {
                oDataIn = (Object[])pDataIN;
            }

            try
            {
                Object[] oDataOut;

                int r = com.Generic(oDataIn, out oDataOut);
                pDataOUT = oDataOut;
                return r;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here: communication and timeout errors are both reported with the
                // text in Message.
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
        /// Here and in the methods below, the type name and the text are separated by two spaces,
        /// as in "System.TimeoutException" followed by two spaces and Message; this method reports
        /// errors without reconnecting.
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
                throw new COMException(ex.GetType().FullName + "  " + Message );
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message );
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
                throw new COMException(ex.GetType().FullName + "  " + Message );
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
        /// The cast is inside the try, so input that is not an object array surfaces as a
        /// COMException naming System.InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] oDataIn = (object[])pArrPrograma;
                Object[] oDataOut;

                com.BuscarPathProgramaArreglo(oDataIn, pStParams, pStTipUsua, pStCodUsua, out oDataOut);

                pDataOUT = oDataOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException  ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message );
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message );
            }

        }
        /// <summary>
        /// Same handling as BuscarPathProgramaArreglo; the service's integer result is returned
        /// unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((Object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message );
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message );
            }
        }
              
        /// <summary>
        /// Same cast and error handling as GenerarRMT, with no result to return.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            
            try
            {
                com.AsignaEmpresa((Object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message );
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message );
            }
        }

        /// <summary>
        /// pStError and the output array come from the service; every catch path throws, so on
        /// failure the caller gets an exception rather than partial outputs.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            
            Object[] oDataIN;
            Object[] oDataOUT;
            int r;

            try
            {
                oDataIN = (Object[])pDataIN;
                r = com.EjecutarSQL(oDataIN, out oDataOUT, out pStError); 
                pDataOUT = oDataOUT;
                
                return r;
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The SQL statement is not sent again after reconnecting, since a statement that
                // reached the server before the connection dropped would run twice.
                InicializaServer();

                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                InicializaServer();

                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message );
            }
        }

        /// <summary>
        /// Like ProgramLogin, communication and timeout errors are not raised: the result is 0,
        /// pDataOut is a boxed 0 and pStError carries the message, with no reconnect, so callers
        /// must check these before treating pDataOut as an array.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
             
            try
            {
                object[] oDataIn;
                oDataIn = (Object[])pDataIn;

                Object[] oDataOut;
                int r = com.Procesar(oDataIn, out oDataOut, out pStError);
                pDataOut = oDataOut;

                return r;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                pDataOut  = 0;
                pStError = ex.Message;
                return 0 ;
            }
            catch (TimeoutException ex)
            {
                pDataOut =  0;
                pStError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException (ex.GetType() .FullName + "  " + ex.Message );
            }
        }

        /// <summary>
        /// Retries once after a reconnect, for both communication and timeout errors; a failed
        /// reconnect raises InicializaServer's COMException, and a failed retry leaves the method
        /// unwrapped.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {

            Object[] oDataIn;
            Object[] oDataOut;
            int r;

            try
            {
                oDataIn = (Object[])pDataIn;
                r = com.Progreso(oDataIn, out oDataOut, out pStError);
                pDataOut = oDataOut;

                return r;
            }
            catch (FaultException ex)
            {
                throw new COMException( ex.Message);
            }
            catch (CommunicationException)
            {

                InicializaServer();

                // The input is cast again because oDataIn is not definitely assigned inside the
                // catch block; the value is the same as in the first attempt.
                oDataIn = (Object[])pDataIn;
                r = com.Progreso(oDataIn, out oDataOut, out pStError);
                pDataOut = oDataOut;

                return r;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                oDataIn = (Object[])pDataIn;
                r = com.Progreso(oDataIn, out oDataOut, out pStError);
                pDataOut = oDataOut;
                return r;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Releases the channel without creating one, so calling it before Set_Appserver does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                // A faulted channel is aborted, because closing a faulted WCF channel throws; a
                // healthy one is closed so its session ends normally.
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
    }
}
