/*
 * Exposes a WCF service channel to COM clients as a creatable object. Each method casts or wraps
 * the COM variant arguments into the object[] shapes the service contract expects, forwards the
 * call on the shared channel field, and wraps most failures in a COMException. Set_Appserver must
 * run first because it builds the channel, and ProgramLogin then records the login data.
 * InicializaServer uses the stored host, port and login data to build a new channel and log in
 * again after a communication loss or timeout. After that, some methods repeat the call on the new
 * channel, some only report the loss, and the rest report it without reconnecting.
 */
using System;

namespace KNmGcxcsBD
{
    /// <summary>
    /// COM-visible interface for the non-Midas operations, under a fixed GUID. COM clients bind to
    /// that GUID, so changing it breaks those clients.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.GuidAttribute("DDDD9030-2285-4106-9C0A-3606D5BB197A")]
    public interface IAppServerBridge
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out Object pDataOUT, out String pStError);
    }

    /// <summary>
    /// AutoDual publishes a dual class interface with every public method. The ProgId lets COM
    /// clients create the object by name, and the GUID identifies the class.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.GuidAttribute("814DC536-BB0E-49D4-8740-F53A28DD63C4")]
    [System.Runtime.InteropServices.ProgId("KNmGcxcsBD.KNmGcxcs")]
    public class KNmGcxcs : IAppServerBridge, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the session-based service. It stays null until Set_Appserver runs, so an
        /// earlier call throws NullReferenceException inside the try, which the final catch wraps
        /// as "System.NullReferenceException" followed by the message.
        /// </summary>
        ServiceReference.IKNmGcxcsWCF com;

        /// <summary>
        /// Login input saved by ProgramLogin and passed again by InicializaServer. g_data_out and
        /// g_Txterror receive the outputs of that repeated login, and g_Txterror supplies the text
        /// of the exception it throws.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Set by Set_Appserver and reused by InicializaServer to rebuild the channel.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// Appended to the exception type name. In the Midas methods and Generic there is no
        /// separator, giving "System.TimeoutExceptionEl tiempo...". The other methods insert two
        /// spaces.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        /// <summary>
        /// Only works after Set_Appserver and ProgramLogin have stored host, port and login data.
        /// Any login result other than 1, including other nonzero codes, is treated as success.
        /// </summary>
        void InicializaServer()
        {
            // The contract requires a session, so the new channel starts a session that has not
            // logged in. That is why the login is repeated right after.
            Set_Appserver(g_host, g_port);

            // Throws when the login returns 1, using the server's error text, or the message of a
            // communication loss or timeout during this login.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }

        }

        /// <summary>
        /// Never repeats the update after a loss; it reconnects and reports instead.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object objeto = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // COM interop marshals DBNull.Value as a null variant, while a null reference
                // would reach the client as an empty one.
                if (objeto == null) return DBNull.Value; else return objeto;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException. This catch must stay first,
                // otherwise a fault sent by the server would trigger a reconnect.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                // The server may already have applied the delta before the loss, so it is not sent
                // again: the channel is rebuilt and logged in for the next call, and the loss is
                // reported. An exception thrown in this catch block is not handled by the sibling
                // catch clauses, so a failed reconnect reaches the caller as the raw exception.
                InicializaServer();

                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + Message);
            }
            catch (TimeoutException te)
            {
                InicializaServer();

                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // The type name and message are joined with no separator, for example
                // "System.InvalidCastException" directly followed by the message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Normalizes the COM arguments, and after a communication loss or a timeout it reconnects
        /// and sends the same request once more.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // Params is normalized to an array. DBNull becomes "" and is then wrapped as {""}, a
            // scalar such as 5 becomes {5}, null becomes {null}, and an existing object[] is
            // passed through unchanged.
            if (Params is DBNull) Params = "";

            object[] objeto_;

            if (Params is object[] && !(Params is DBNull))
                objeto_ = (object[])Params;
            else
            {
                objeto_ = new object[1];
                objeto_[0] = Params;
            }

            try
            {
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objeto_, ref OwnerData);
                // The caller's Params comes back as an empty string, not as the array the server
                // may have updated through ref.
                Params = "";
                return obj;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry runs inside the catch block. If it fails, the exception reaches the
                // caller unwrapped rather than as a COMException.
                InicializaServer();

                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objeto_, ref OwnerData);
                Params = "";
                return obj;
            }

            catch (TimeoutException)
            {
                // Unlike AS_DataRequest and the other read calls, a timeout here also reconnects
                // and retries.
                InicializaServer();

                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objeto_, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }


        }

        /// <summary>
        /// Data must be an object[] or DBNull. Any other type fails the cast before the try, so
        /// that InvalidCastException is not converted to a COMException. A null Data passes the
        /// cast and is sent as null.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] obj;
            if (!(Data is DBNull))
            {
                obj = (object[])Data;
            }
            else
            {
                obj = new object[1];
                obj[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, obj);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // A communication loss reconnects and retries once, and a failure of the retry is
                // not wrapped. A timeout below only reports, without reconnecting.
                InicializaServer();

                return com.AS_DataRequest(ProviderName, obj);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same pattern as AS_DataRequest: reconnect and retry once after a communication
                // loss, report a timeout.
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                // The retry passes the same OwnerData reference again.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                // Reconnect and one retry after a communication loss only.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never reconnects. A communication loss is reported with its own message, without the
        /// type name or Message, and the channel is left as it is.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int ProgramLogin(Object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so the value is kept whether or not the
                // login succeeds, and InicializaServer later sends this same value again.
                g_data_in = p_data_in;

                // A value that is not an object[] fails here. The final catch then throws a
                // COMException carrying only the message, without the type name.
                object[] linP_data_in = (object[])p_data_in;
                object[] linP_data;

                int val = com.ProgramLogin(linP_data_in, out linP_data, out p_txtError);

                // The server's array is handed to the COM caller boxed as an object.
                p_data_out = linP_data;

                return val;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // On a communication loss or timeout this method returns 1, as a refused login does,
                // with p_data_out set to the boxed int 0 rather than an array. The message is passed
                // out instead of being thrown.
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
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// COM activation through the ProgId requires a public parameterless constructor. The
        /// channel is only built later by Set_Appserver.
        /// </summary>
        public KNmGcxcs()
        {
        }


        /// <summary>
        /// No reconnect is attempted; a loss or timeout is reported with the type name followed by
        /// Message.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] lisDataIn;

            // DBNull becomes {""}. Any other non-array value fails the cast outside the try, so
            // that error is not wrapped.
            if (pDataIN is DBNull)
            {
                lisDataIn = new object[1];
                lisDataIn[0] = "";
            }
            else
                lisDataIn = (object[])pDataIN;

            try
            {
                object[] lisDataOut;

                int res = com.Generic(lisDataIn, out lisDataOut);

                pDataOUT = lisDataOut;

                return res;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #region IAppServerBridge Members

        public void Set_Appserver(string host, string port)
        {
            // Kept so InicializaServer can rebuild the channel after a loss.
            g_host = host;
            g_port = port;

            // Each call creates a new channel and therefore a new server session. The channel that
            // was in this field before is aborted, as it may already have lost its connection.
            if (com != null) ((System.ServiceModel.IClientChannel)com).Abort();
            com = (new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmGcxcsWCF>(host, port)).Channel;
        }

        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead. The
                // field is not cleared, so calls after Dispose still use the closed channel.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                else ((System.ServiceModel.IClientChannel)com).Close();
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // This and the following bridge methods never reconnect. A loss yields text such
                // as "System.TimeoutException" followed by two spaces and then Message.
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {
            try
            {
                    // The cast is inside the try, so a wrong argument type surfaces as a
                    // COMException starting with "System.InvalidCastException  ".
                    object[] lisArrPrograma = (object[])pArrPrograma;
                    object[] lisDataOUT;

                com.BuscarPathProgramaArreglo(lisArrPrograma, pStParams, pStTipUsua, pStCodUsua, out lisDataOUT);

                pDataOUT = lisDataOUT;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast is inside the try, so a non-array argument is reported through the
                // final catch.
                object[] lisDataIn = (object[])pDataIN;

                int res = com.GenerarRMT(lisDataIn);

                return res;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same cast rule as GenerarRMT: a non-array input ends in the final catch.
                object[] lisDataIn = (object[])pDataIN;

                com.AsignaEmpresa(lisDataIn);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Only this method and the Midas calls above it reconnect after a communication loss or
        /// timeout. The SQL is not sent again, because the server may already have run it.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out Object pDataOUT, out String pStError)
        {
            try
            {
                // A non-array input is caught by the final catch and reported with the type name,
                // two spaces and the message.
                object[] lisDataIn = (object[])pDataIN;

                object[] lisDataOUT;

                int res = com.EjecutarSQL(lisDataIn, out lisDataOUT, out pStError);

                pDataOUT = lisDataOUT;

                return res;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();

                // The server may already have run the SQL before the loss, so it is not sent again
                // on the new channel.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                // If InicializaServer itself throws, for example because the login returned 1,
                // that exception replaces the timeout message below.
                InicializaServer();

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion
    }
}
