/*
 * Exposes a remote data service to COM clients: each public method forwards its arguments to the
 * WCF channel held in com and turns WCF errors into COMException. Set_Appserver must run first,
 * since it builds the channel. ProgramLogin then records its input in g_data_in, so that
 * InicializaServer can rebuild the channel from g_servidor and g_puerto and replay the login. Some
 * methods catch a CommunicationException or TimeoutException, call InicializaServer and repeat the
 * call once, while the others raise a COMException instead, mostly with the inactivity message.
 * Dispose releases the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;

namespace KBpZalteroBD
{
    /// <summary>
    /// The fixed Guid keeps this interface's COM identity stable across builds, so registered
    /// clients keep binding to it. Parameters typed Object arrive from COM as variants and are cast
    /// to object[] by the implementations before they reach the channel.
    /// </summary>
    [ComVisible(true)]
    [Guid("8E789FAE-980F-4CA8-835A-A9641FA425C6")]
    public interface IKBpZaltero
    {
        /// <summary>
        /// Must be called before any other member, because until then com is null.
        /// </summary>
        void Set_Appserver(String pStServidor, String pStPuerto);
        /// <summary>
        /// Its input is stored and replayed each time InicializaServer rebuilds the channel.
        /// </summary>
        Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        Int32 Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);        
        Int32 GenerarRMT(Object pDataIN);        
        void AsignaEmpresa(Object pDataIN);
        Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
    }

    /// <summary>
    /// AutoDual generates a dual class interface, so COM clients can bind early or late to all
    /// public members, the IAppServer ones included. The ProgId is the name used to create the
    /// class by name from COM.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("7BA2E44E-DF6C-4FC6-8464-05006D23A2F2")]
    [ProgId("KBpZalteroBD.KBpZaltero")]
    public class KBpZaltero : IKBpZaltero, IAppServer, IDisposable
    {

        /// <summary>
        /// All calls go through this one channel. Set_Appserver replaces it and Dispose closes or
        /// aborts it. It is null until Set_Appserver runs, and a call made then raises
        /// NullReferenceException, which the general catch turns into a COMException.
        /// </summary>
        private ServiceReference.IKBpZalteroWCF com;
        /// <summary>
        /// Appended to the exception type name when a timeout, or in several methods a lost
        /// connection, is reported instead of retried.
        /// </summary>
        private String MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last input given to ProgramLogin. InicializaServer replays it, and the replay's output
        /// and error text land in g_data_out and g_Txterror.
        /// </summary>
        private Object g_data_in;
        private Object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver, so that InicializaServer can rebuild the channel with
        /// the same values.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        #region IAppServer Members
        /// <summary>
        /// Retries once after rebuilding the channel on either a connection or a timeout failure.
        /// An exception thrown by InicializaServer or by the repeated call is not caught again and
        /// leaves the method as it is. FaultException is caught ahead of CommunicationException
        /// because it derives from it; in the other order, a server-side fault would trigger a
        /// reconnect and resend instead of being reported.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM callers receive as a null
                // variant.
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (Exception ex)
            {
                // The type name is joined to the message with no separator between them.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the COM inputs before the call, because the channel takes a string and an
        /// object[] by reference. A connection failure or a timeout causes one reconnect and retry.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            // DBNull becomes an empty string, which the next step wraps, so the channel receives
            // the one-element array {""}.
            if (Params is DBNull) Params = "";
            object[] n_params;
            // An array passes through unchanged. Any other value is wrapped, so Params = 5 is sent
            // as {5}.
            if (Params is object[]) n_params = (object[])Params;
            else
            {
                n_params = new object[1];
                n_params[0] = Params;
            }
            try
            {
                object DataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref n_params, ref OwnerData);
                // Whatever the server returns in n_params is dropped, so the caller's Params
                // always comes back as an empty string.
                Params = "";
                return DataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object DataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref n_params, ref OwnerData);
                Params = "";
                return DataOUT;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object DataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref n_params, ref OwnerData);
                Params = "";
                return DataOUT;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]. The cast runs before the try block, so any other
        /// type surfaces as an InvalidCastException rather than a COMException. Only a lost
        /// connection is retried; a timeout is reported with the inactivity message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            if (!(Data is DBNull)) arrData = (object[])Data;
            else
            {
                arrData = new object[1];
                // DBNull is sent as the one-element array {""}.
                arrData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {                
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same rules as AS_DataRequest: one reconnect and retry on a connection failure,
        /// and the inactivity message on a timeout.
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
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retry rules match AS_GetProviderNames. OwnerData is passed by reference, so the server's
        /// value replaces the caller's.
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
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects on a connection failure only, like the other read members.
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
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other IAppServer members, this one never reconnects. A connection failure is
        /// raised with its own message, and a timeout with the inactivity message.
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
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region IKBpZaltero Members
        #region Requeridos GeneroCS

        /// <summary>
        /// Called only from catch blocks, after which the failed call is repeated once on the new
        /// channel. The channel is rebuilt first because a WCF channel that has faulted cannot be
        /// used again.
        /// </summary>
        private void InicializaServer()
        {            
            Set_Appserver(g_servidor, g_puerto);
            // Replays the last input passed to ProgramLogin. A result of 1 is treated as a failed
            // login and raised as a COMException carrying the server text, as is a ProgramLogin
            // that itself hit a communication or timeout error.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)  
                throw new COMException(g_Txterror);            
        }

        /// <summary>
        /// Stores the endpoint values so that InicializaServer can rebuild the channel later. The
        /// previous channel is aborted when the new one replaces it.
        /// </summary>
        public void Set_Appserver(String pStServidor, String pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;

            ServiceWrapper<ServiceReference.IKBpZalteroWCF> wrapper;
            // The wrapper is built before the old channel is aborted, so if building it throws,
            // com still holds the previous channel.
            wrapper = new ServiceWrapper<ServiceReference.IKBpZalteroWCF>(pStServidor, pStPuerto);
            // Abort is used rather than Close because this also runs when the old channel has
            // faulted, and Close on a faulted channel throws.
            if (com != null) ((IClientChannel)com).Abort();
            com = wrapper.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {            
        }
        #endregion
        
        /// <summary>
        /// g_data_in is stored before the cast, so even input that fails the cast is what
        /// InicializaServer later replays. A cast failure or other unexpected error becomes a
        /// COMException carrying only its message, with no type name. Any return value other than a
        /// failure is passed back unchanged.
        /// </summary>
        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] m_in_data = (object[])p_data_in;
                object[] m_out_data;
                Int32 result = com.ProgramLogin(m_in_data, out m_out_data, out p_txtError); 
                p_data_out = m_out_data;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication and timeout failures do not throw. They return 1, the failed login
                // result, with the message in p_txtError and the integer 0 as output.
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
                throw new COMException(ex.Message);
            }

        }
               
        /// <summary>
        /// DBNull is sent as {""}. Any other non-array value fails the cast before the try block
        /// and escapes as an InvalidCastException. This method never reconnects: a lost connection
        /// and a timeout both give the exception type name followed directly by the inactivity
        /// message.
        /// </summary>
        public Int32 Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] n_drIN;
            if (pDataIN is DBNull)
            {
                n_drIN = new object[1];
                n_drIN[0] = "";
            }
            else
                n_drIN = (object[])pDataIN;

            try
            {
                object[] objData;
                Int32 result = com.Generic(n_drIN, out objData);                
                pDataOUT = objData;
                return result;                              
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Connection and timeout failures are not retried. Here the type name and the message are
        /// joined by two spaces, unlike in the IAppServer members.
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
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Reports failures in the same two-space format as BuscarFechaServidor and never
        /// reconnects.
        /// </summary>
        public void ActualizarSalidas(String pStCodProg)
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

                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast sits inside the try, so a non-array pArrPrograma becomes a COMException that
        /// names InvalidCastException. The server's output array is handed back as an Object.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] m_in_data = (object[])pArrPrograma;
                object[] m_out_data;
                com.BuscarPathProgramaArreglo(m_in_data, pStParams, pStTipUsua, pStCodUsua, out m_out_data);
                pDataOUT = m_out_data;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        /// <summary>
        /// Returns the server's integer unchanged, and a failure is never retried.
        /// </summary>
        public Int32 GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] m_in_data = (object[])pDataIN;                
                return com.GenerarRMT(m_in_data);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        /// <summary>
        /// Sends pDataIN as an object[]. No result comes back, and connection failures are not
        /// retried.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] m_in_data = (object[])pDataIN;                                
                com.AsignaEmpresa(m_in_data);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        /// <summary>
        /// Among the IKBpZaltero members, this is the only one that reconnects. On a connection or
        /// timeout failure, it rebuilds the channel, replays ProgramLogin through InicializaServer
        /// and runs the statement once more. If the replayed login returns 1, the COMException from
        /// InicializaServer ends the call and the statement is not repeated.
        /// </summary>
        public Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            try
            {
                object[] m_in_data = (object[])pDataIN;
                object[] m_out_data;
                Int32 result = com.EjecutarSQL(m_in_data, out m_out_data, out pStError);
                pDataOUT = m_out_data;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The input is cast again because the variables declared in the try block are out
                // of scope here.
                object[] m_in_data = (object[])pDataIN;
                object[] m_out_data;
                Int32 result = com.EjecutarSQL(m_in_data, out m_out_data, out pStError);
                pDataOUT = m_out_data;
                return result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object[] m_in_data = (object[])pDataIN;
                object[] m_out_data;
                Int32 result = com.EjecutarSQL(m_in_data, out m_out_data, out pStError);
                pDataOUT = m_out_data;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// A faulted channel is aborted because Close on it would throw; otherwise Close ends the
        /// channel normally. com is not reset, so calls made after Dispose still go to the closed
        /// channel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }                        
        }
    }
}
