/*
 * Exposes a COM-creatable object that forwards each call from a COM client to a WCF gateway
 * channel and reports failures to that client as COMException. Set_Appserver must run first to
 * build the channel. ProgramLogin records its login payload, and the host, port and payload are
 * all kept in fields, so InicializaServer can rebuild the channel and log in again without the
 * client's help. Methods differ in how they treat CommunicationException and TimeoutException:
 * some reconnect and retry once, some return 0 with the message in an out string, and others
 * rethrow with the inactivity text. Array arguments arrive as object and are cast to object[], and
 * a few methods first turn DBNull into a one-element array holding an empty string.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace Gateway
{
    /// <summary>
    /// COM contract for the gateway calls outside Midas.IAppServer. The fixed Guid identifies it to
    /// COM clients, so changing the Guid or the member order changes what already-built clients
    /// bind to.
    /// </summary>
    [ComVisible(true)]
    [Guid("037FB1A7-CCD1-45CF-A9F5-19EDDA809FF7") ]
    public interface IServiceGateway
    {
        /// <summary>
        /// Until this is called, com stays null, and any forwarded call fails with a
        /// NullReferenceException that the general catch turns into a COMException.
        /// </summary>
        void Set_Appserver(string host, string port);
        /// <summary>
        /// InicializaServer treats a return of 1 as a failed login and throws. Any other value,
        /// including the 0 returned on network errors, lets the reconnect go on.
        /// </summary>
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        Int32 Procesar(object pDataIn, out object pDataOut, out string pStError);
        Int32 Progreso(object pDataIn, out object pDataOut, out string pStError);
        Int32 ConsultaWeb(object pDataIn, out object pDataOut, out string pStError);
    }

    /// <summary>
    /// The ProgId lets late-bound clients create the object by name. AutoDual also exposes the
    /// class's own public members directly, including the AS_ methods and Dispose.
    /// </summary>
    [ComVisible(true)]
    [Guid("74159A30-D462-4F20-8C35-186BC36C9D48"), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmCisriBD.KNmCisri")]
    public class ServiceGateway : IServiceGateway, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The current channel proxy. Only Set_Appserver replaces it. It is cast to IClientChannel
        /// for State, Abort and Close, which works because the channel object implements that
        /// interface.
        /// </summary>
        private Gateway.ServiceReference.IGatewayService com = null;

        /// <summary>
        /// Appended directly after an exception's type name in timeout and communication reports.
        /// The AS_ methods add no separator, while most of the later methods put two spaces in
        /// between.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #region Constructor
        public ServiceGateway()
        {

        }
        #endregion

        #region Propiedades
        /// <summary>
        /// The last payload passed to ProgramLogin. InicializaServer sends it again as the login
        /// for a rebuilt channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These receive the outputs of the repeated login. Only g_Txterror is read, as the message
        /// of the COMException thrown when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// The last host and port given to Set_Appserver, kept so InicializaServer can rebuild the
        /// channel.
        /// </summary>
        private string g_host;
        private string g_port;
        #endregion

        #region Metodos Privados
        /// <summary>
        /// Inicializa el Server y realiza un login
        /// </summary>
        private void InicializaServer()
        {
            // The channel is rebuilt before the login, so the login goes over the new channel, and
            // Set_Appserver aborts the old one.
            Set_Appserver(g_host, g_port);

            // Only 1 counts as failure. On a network error ProgramLogin returns 0 instead of
            // throwing, so this does not throw, and the caller's retry still runs on the new
            // channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }

        }
        #endregion

        #region Metodos Publicos
        /// <summary>
        /// The two values are stored so a reconnect can rebuild the channel without the client
        /// calling this again. Each call aborts the channel before it and replaces it.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            // The values are stored before the channel is built, so a later reconnect uses them
            // even if building the channel throws now.
            g_host = host;
            g_port = port;
            // The check is null on the first call, when no channel exists yet to abort.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ValreviaDiscovery.ServiceWrapper<Gateway.ServiceReference.IGatewayService>(host, port).Channel;
        }

        #region Bridge SOAP Midas.AppServer
        /// <summary>
        /// Only a CommunicationException gets one reconnect, login and retry; a TimeoutException gets
        /// the reconnect alone. A second failure inside the catch block escapes to COM as the raw
        /// .NET exception, not a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object returnVal;
            try
            {
                // The out ErrorCount and ref OwnerData come straight from the service reply.
                returnVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply is mapped to DBNull.Value, so the COM VARIANT the client gets is
                // Null rather than Empty.
                if (returnVal == null)
                {
                    return System.DBNull.Value;
                }
                return returnVal;
            }
            catch (FaultException faultEx)
            {
                // FaultException derives from CommunicationException, so this catch must come
                // first, and the compiler rejects the reverse order. Server faults are reported at
                // once, without a reconnect.
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                // After the reconnect, ErrorCount and OwnerData take their values from this second
                // call.
                InicializaServer();
                returnVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnVal == null)
                {
                    return System.DBNull.Value;
                }
                return returnVal;
            }
            catch (TimeoutException tException)
            {
                // The server may have applied the delta before the reply timed out, so it is not
                // sent again: the connection is rebuilt and the inactivity message is reported.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(tException.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // The type's full name and the message are joined with no separator.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object returnVal;
            // The command text is always sent as a string, never null.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params becomes "", and the next step wraps it as the one-element array
            // [""].
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] paramss;
            // An object[] passes through as is. Any other value is wrapped, so "x" is sent as
            // ["x"]. These conversions run before the try block, so they are not retried.
            if (Params is object[] && !(Params is System.DBNull))
            {
                paramss = (object[])Params;
            }
            else
            {
                paramss = new object[1];
                paramss[0] = Params;
            }
            try
            {
                // paramss is passed by ref, but whatever the service puts in it is not copied back
                // to Params.
                returnVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramss, ref OwnerData);

                // On every path that returns, the caller gets Params back as an empty string.
                Params = "";

                return returnVal;
            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                returnVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramss, ref OwnerData);

                Params = "";

                return returnVal;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and sends the same request
                // again.
                InicializaServer();
                returnVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramss, ref OwnerData);

                Params = "";

                return returnVal;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] datas;
            // Any value other than DBNull is cast to object[]. The cast runs before the try block,
            // so a non-array Data reaches the caller as an InvalidCastException, not as a
            // COMException.
            if (!(Data is System.DBNull))
            {
                datas = (object[])Data;
            }
            else
            {
                // A DBNull Data is sent as [""].
                datas = new object[1];
                datas[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, datas);
            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // One retry on the rebuilt channel. If this call also fails, the exception leaves
                // the catch block as is.
                return com.AS_DataRequest(ProviderName, datas);
            }
            catch (TimeoutException tException)
            {
                // A timeout is not retried here, even though a communication failure is.
                throw new System.Runtime.InteropServices.COMException(tException.GetType().FullName + this.Message);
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
                // Follows AS_DataRequest: a communication failure gets one reconnect and retry,
                // and a timeout is reported with the inactivity text.
                return com.AS_GetProviderNames();

            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException tException)
            {
                throw new System.Runtime.InteropServices.COMException(tException.GetType().FullName + Message);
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
                // OwnerData is passed by ref to the service, and a retry after reconnecting sends
                // its current value.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException tException)
            {
                throw new System.Runtime.InteropServices.COMException(tException.GetType().FullName + Message);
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
                // The pattern is the same as AS_GetParams: one reconnect and retry on
                // CommunicationException, and no retry on timeout.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException tException)
            {
                throw new System.Runtime.InteropServices.COMException(tException.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Unlike the other AS_ methods, neither a communication failure nor a timeout
                // triggers a reconnect.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);


            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException comEx)
            {
                // Only the exception message is passed on, without the type name or the inactivity
                // text.
                throw new System.Runtime.InteropServices.COMException(comEx.Message);
            }
            catch (TimeoutException tException)
            {
                throw new System.Runtime.InteropServices.COMException(tException.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion


        #region Metodos
        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            Int32 returnVal;
            try
            {
                // The payload is stored before the cast, so InicializaServer repeats exactly this
                // object even if the cast below throws.
                g_data_in = p_data_in;
 
                // A non-array payload throws here and ends in the general catch.
                object[] data_in = (object[])p_data_in;
                object[] data_out;
                returnVal = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;


                return returnVal;
            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException comEx)
            {
                // Network failures do not throw here. The out data is a boxed 0, the error text
                // carries the message and the result is 0, which InicializaServer does not treat
                // as failure.
                p_data_out = 0;
                p_txtError = comEx.Message;
                return 0;
            }
            catch (TimeoutException tException)
            {
                p_data_out = 0;
                p_txtError = tException.Message;
                return 0;
            }
            catch (Exception ex)
            {
                // Unlike most methods, only the message is reported, without the type name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public Int32 Generic(object pDataIN, out object pDataOUT)
        {
            Int32 returnVal;

            object[] datain;
            // A DBNull input is sent as [""]. This cast is outside the try block, so a non-array
            // input throws InvalidCastException directly.
            if (pDataIN is System.DBNull)
            {
                datain = new object[1];
                datain[0] = "";
            }
            else
            {
                datain = (object[])pDataIN;
            }

            try
            {
                object[] dataOut;
                returnVal = com.Generic(datain, out dataOut);
                pDataOUT = dataOut;


                return returnVal;
            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException comEx)
            {
                // There is no reconnect here: both communication failure and timeout are reported
                // with the inactivity text.
                throw new System.Runtime.InteropServices.COMException(comEx.GetType().FullName + Message);
            }
            catch (TimeoutException tException)
            {
                throw new System.Runtime.InteropServices.COMException(tException.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);

            }
        }
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // This is a plain pass-through. Every failure becomes a COMException whose message
                // is the type name, two spaces, and then the inactivity text or the exception
                // message.
                return com.BuscarFechaServidor();

            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException comEx)
            {
                // A communication failure gets the same inactivity text as a timeout, so the
                // client cannot tell them apart by message.
                throw new System.Runtime.InteropServices.COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tException)
            {
                throw new System.Runtime.InteropServices.COMException(tException.GetType().FullName + "  " + Message);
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
                // There is no reconnect. Failures are reported like BuscarFechaServidor's.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException comEx)
            {
                throw new System.Runtime.InteropServices.COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tException)
            {
                throw new System.Runtime.InteropServices.COMException(tException.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try block, so a non-array argument becomes a COMException
                // starting with System.InvalidCastException.
                object[] dataIn = (object[])pArrPrograma;
                object[] dataOut;
                // The three string arguments are passed through unchanged, and the out array is
                // returned as an object.
                com.BuscarPathProgramaArreglo(dataIn, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;

            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException comEx)
            {
                throw new System.Runtime.InteropServices.COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tException)
            {
                throw new System.Runtime.InteropServices.COMException(tException.GetType().FullName + "  " + Message);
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
                // The payload must be an object[]. The service's integer result is returned
                // directly.
                object[] dataIn = (object[])pDataIN;
                return com.GenerarRMT(dataIn);
            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException comEx)
            {
                throw new System.Runtime.InteropServices.COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tException)
            {
                throw new System.Runtime.InteropServices.COMException(tException.GetType().FullName + "  " + Message);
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
                // As in GenerarRMT, the payload is cast and forwarded, with no reconnect on
                // failure.
                object[] dataIn = (object[])pDataIN;
                com.AsignaEmpresa(dataIn);

            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException comEx)
            {
                throw new System.Runtime.InteropServices.COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tException)
            {
                throw new System.Runtime.InteropServices.COMException(tException.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            Int32 returnVal;
            try
            {
                object[] dataIn = (object[])pDataIN;
                object[] dataOut;
                // The error text comes from the service. Network failures below get one reconnect
                // and retry instead of a result code.
                returnVal = com.EjecutarSQL(dataIn, out dataOut, out pStError);
                pDataOUT = dataOut;

                return returnVal;
            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                // dataIn from the try block is out of scope here, so the cast is repeated. A
                // second failure leaves the catch block as a raw .NET exception.
                InicializaServer();
                object[] dataIn = (object[])pDataIN;
                object[] dataOut;
                returnVal = com.EjecutarSQL(dataIn, out dataOut, out pStError);
                pDataOUT = dataOut;

                return returnVal;
            }
            catch (TimeoutException)
            {
                // A timeout also reconnects and sends the same request again.
                InicializaServer();
                object[] dataIn = (object[])pDataIN;
                object[] dataOut;
                returnVal = com.EjecutarSQL(dataIn, out dataOut, out pStError);
                pDataOUT = dataOut;

                return returnVal;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public Int32 Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            Int32 returnVal;
            try
            {
                object[] dataIn = (object[])pDataIn;
                object[] dataOut;
                returnVal = com.Procesar(dataIn, out dataOut, out pStError);
                pDataOut = dataOut;

                return returnVal;
            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException comEx)
            {
                // This follows ProgramLogin: network failures give a result of 0, a boxed 0 as
                // data and the message as error text, with no reconnect.
                pDataOut = 0;
                pStError = comEx.Message;
                return 0;
            }
            catch (TimeoutException tException)
            {
                pDataOut = 0;
                pStError = tException.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public Int32 Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            Int32 returnVal;
            try
            {
                object[] dataIn = (object[])pDataIn;
                object[] dataOut;
                // Network failures are handled like EjecutarSQL: reconnect, log in again and send
                // once more.
                returnVal = com.Progreso(dataIn, out dataOut, out pStError);
                pDataOut = dataOut;

                return returnVal;
            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] dataIn = (object[])pDataIn;
                object[] dataOut;
                returnVal = com.Progreso(dataIn, out dataOut, out pStError);
                pDataOut = dataOut;

                return returnVal;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] dataIn = (object[])pDataIn;
                object[] dataOut;
                returnVal = com.Progreso(dataIn, out dataOut, out pStError);
                pDataOut = dataOut;

                return returnVal;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public Int32 ConsultaWeb(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] dataIn = (object[])pDataIn;
                object[] dataOut;
                // returnVal is declared inside the try block because no catch block here returns a
                // value.
                Int32 returnVal = com.ConsultaWeb(dataIn, out dataOut, out pStError);
                pDataOut = dataOut;

                return returnVal;
            }
            catch (FaultException faultEx)
            {
                throw new System.Runtime.InteropServices.COMException(faultEx.Message);
            }
            catch (CommunicationException comEx)
            {
                // There is no reconnect or error result. Both network failures are thrown with the
                // inactivity text.
                throw new System.Runtime.InteropServices.COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tException)
            {
                throw new System.Runtime.InteropServices.COMException(tException.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }
        #endregion

        #endregion

        #region Metodos
        /// <summary>
        /// Aborts a faulted channel because Close on a faulted channel throws; any other state is
        /// closed normally. Only the current channel is released here; Set_Appserver aborts the ones
        /// it replaces.
        /// </summary>
        public void Dispose()
        {
            // The check is null when Set_Appserver was never called, and then there is nothing to
            // release.
            if (com != null)
            {
                // Checking State first sends a faulted channel to Abort, which does not throw on
                // such a channel the way Close does.
                if (((IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }

        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        } 
        #endregion
    }

}
