/*
 * Exposes a remote application server to COM clients by forwarding each call to a WCF channel held
 * in com. Along the way it turns COM arguments such as DBNull or a scalar into the object[] shapes
 * the service contract expects, and wraps most errors in a COMException. Set_Appserver must run
 * first: it stores the two connection values and creates the channel, and until then every
 * forwarding call fails. ProgramLogin records its input so InicializaServer can later rebuild the
 * channel and log in again. Several methods reconnect and retry once after a communication error;
 * the rest only report it.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;


namespace KNmRcaltBD {
    [Guid("ABC3E5B8-2940-434C-9BFA-0780DAF67F50")]
    [ProgId("KNmRcaltBD.KNmRcalt")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmRcalt : IKNmRcalt, Midas.IAppServer, IDisposable {
        /// <summary>
        /// Replaced on every Set_Appserver and reconnect, after the old channel is aborted; Dispose
        /// releases the latest one.
        /// </summary>
        KNmRcaltBD.ServiceReference.IKNmRcaltWCF com; 
        /// <summary>
        /// Appended to the exception type name when a timeout is reported, and in some methods a
        /// communication error too. It follows the name directly in the AS_ methods and Generic,
        /// and after two spaces in the later methods.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login payload kept by ProgramLogin even when that call then fails; InicializaServer
        /// resends it on each reconnect.
        /// </summary>
        private object g_data_in = null;
        /// <summary>
        /// Receive the output and error text of the login that InicializaServer replays; the error
        /// text becomes the COMException message when that login returns 1.
        /// </summary>
        private object g_data_out = null;
        private string g_Txterror = null;
        /// <summary>
        /// Connection values kept by Set_Appserver so InicializaServer can build a new channel with
        /// the same settings.
        /// </summary>
        private string g_valueA = null;
        private string g_valueB = null;        

        /// <summary>
        /// Replaces the channel and logs in again. It is called only from catch blocks, so any
        /// exception it raises reaches the COM caller as is, not through the sibling catch clauses.
        /// </summary>
        private void InicializaServer() {
            // Going through Set_Appserver aborts the old channel, so a channel the error left
            // faulted is not reused. Because the contract requires a session, the new channel
            // starts a fresh one, and the login below is repeated on it.
            Set_Appserver(g_valueA, g_valueB);
            // The stored login payload from the last ProgramLogin call is replayed, so a reconnect
            // before any login sends null. A return of 1, also given for a communication error, is
            // treated as failure.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        #region Midas.IAppServer Members

        /// <summary>
        /// Retries once after a communication error. A timeout is reported and not retried, since
        /// the server may already have applied the delta. An exception from InicializaServer or
        /// from the second call escapes as a raw .NET exception, not wrapped in a COMException.
        /// FaultException is caught before CommunicationException because it derives from it.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
            try {
                Object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a Null
                // variant rather than an Empty one.
                return (result == null ? DBNull.Value : result);                
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException) {
                InicializaServer();
                // Runs on the channel and session just built by InicializaServer.
                Object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (result == null ? DBNull.Value : result);
            } catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + Message);
            } catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The contract wants object[] Params. DBNull becomes an empty string, and a scalar is
        /// wrapped in a one-element array. After a successful call, Params holds the array as the
        /// service returned it.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData) {
            CommandText = (CommandText == null ? "" : CommandText);
            // Example: a DBNull Params becomes "" and then { "" }, and a Params of 5 becomes { 5
            // }. An object[] is sent unchanged. A null Params is neither DBNull nor an object[],
            // so it is sent as { null }.
            Params = (Params is DBNull ? "" : Params);
            object[] param = (Params is object[]) ? (object[])Params : new object[] { Params };
            try {
                Object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = param;
                return result;
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException) {
                InicializaServer();
                Object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = param;
                return result;
            } catch (TimeoutException) {
                // Unlike the other AS_ methods, a timeout here also reconnects and retries once.
                // An exception from this retry escapes unwrapped, because exceptions thrown in a
                // catch block skip the following catch clauses.
                InicializaServer();
                Object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = param;
                return result;
            } catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data is cast outside the try, so a value that is neither DBNull nor an object[] throws
        /// InvalidCastException unwrapped. DBNull becomes { "" }, and null is sent as a null array.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data) {
            object[] param = (!(Data is DBNull)) ? (object[])Data : new object[] { "" };
            try {
                return com.AS_DataRequest(ProviderName, param);
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException) {
                // One retry on the rebuilt channel; a second failure escapes unwrapped.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, param);
            } catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + Message);
            } catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same pattern: a fault gives its message, a communication error reconnects and retries
        /// once, and a timeout gives the type name plus Message.
        /// </summary>
        public object AS_GetProviderNames() {
            try {
                return com.AS_GetProviderNames();
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException) {
                InicializaServer();
                return com.AS_GetProviderNames();
            } catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + Message);
            } catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData is handed to the service by reference, and the value the service sends back
        /// replaces the caller's.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData) {
            try {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException) {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            } catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + Message);
            } catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as given; object[] is a known type on this operation, so an array Row
        /// can be serialized.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
            try {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException) {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            } catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + Message);
            } catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// No reconnect here: a communication error only becomes a COMException with its message.
        /// com is left as it was until another method reconnects or Set_Appserver runs.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
            try {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException e) {
                throw new COMException(e.Message);            
            } catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + Message);
            } catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region IKNmRcalt Members
        /// <summary>
        /// Stores the input before the call, so InicializaServer can replay it later. A dropped
        /// connection or timeout returns 1 with the error text instead of throwing, and sets
        /// p_data_out to the integer 0 rather than an array.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError) {

            try {
                // Stored before the cast, so even input that is not an object[] is what a later
                // reconnect replays. Such input fails the cast and becomes a COMException.
                g_data_in = p_data_in;                
                object[] param = (object[])p_data_in;
                object[] p_arrOutput;
                int respuesta = com.ProgramLogin(param, out p_arrOutput,out p_txtError);
                p_data_out = p_arrOutput;
                return respuesta;
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException e) {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            } catch (TimeoutException e) {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            } catch (Exception e) {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull becomes { "" }; otherwise the cast runs before the try, so a non-array input
        /// throws InvalidCastException unwrapped. Communication errors and timeouts give the same
        /// type-name-plus-Message text and are not retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT) {
            object[] param;

            if (pDataIN is DBNull) {
                param = new object[1];
                param[0] = "";
            } else {
                param = (object[])pDataIN;
            }
            try {               
                object[] p_arrOutput;
                int respuesta = com.Generic(param, out p_arrOutput);
                pDataOUT = p_arrOutput;
                return respuesta;
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + Message);
            } catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + Message);
            } catch (Exception e) {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

       /// <summary>
       /// No retry for any error; every wrapped message except a fault's starts with the exception
       /// type name and two spaces.
       /// </summary>
       public DateTime BuscarFechaServidor() {
            try {
                return com.BuscarFechaServidor();
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            } 
        }

        /// <summary>
        /// Same wrapping as BuscarFechaServidor; pStCodProg is sent as given, null included.
        /// </summary>
        public void  ActualizarSalidas(string pStCodProg) {
            try {
                com.ActualizarSalidas(pStCodProg);
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

  

        /// <summary>
        /// The cast is inside the try here, so a non-array pArrPrograma becomes a COMException
        /// naming InvalidCastException; a null one is sent as null.
        /// </summary>
        public void BuscarPathProgramaArreglo(object  pArrPrograma , string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT) {
            try {
                object[] param = (object[])pArrPrograma;
                object[] p_arrOutput;
                com.BuscarPathProgramaArreglo(param, pStParams, pStTipUsua, pStCodUsua, out p_arrOutput);
                pDataOUT = p_arrOutput;
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }



        /// <summary>
        /// Same cast-inside-try and no-retry wrapping as BuscarPathProgramaArreglo; the service's
        /// integer result is returned as is.
        /// </summary>
        public int GenerarRMT(object pDataIN) {
            try {
                object[] param = (object[])pDataIN;
                return com.GenerarRMT(param);
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException e) {

                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (Exception e) {

                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        /// <summary>
        /// Sends the array and returns nothing; errors are wrapped as in GenerarRMT, with no retry.
        /// </summary>
        public void AsignaEmpresa(object pDataIN) {
            try {
                object[] param = (object[])pDataIN;
                com.AsignaEmpresa(param);
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            } 
        }

        /// <summary>
        /// Retries once after a communication error, after logging in again. A timeout is
        /// reported and not retried, since the statement may already have run on the server.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try {
                // A failed cast here lands in the general catch and becomes a COMException, with
                // no retry.
                object[] param = (object[])pDataIN;
                object[] p_arrOutput;
                int respuesta = com.EjecutarSQL(param, out p_arrOutput, out pStError);
                pDataOUT = p_arrOutput ;
                return respuesta;
            } catch (FaultException e) {
                throw new COMException(e.Message);
            } catch (CommunicationException) {
                InicializaServer();
                // The cast is repeated because variables declared in the try block are out of
                // scope in the catch. pStError and pDataOUT come only from this second call.
                object[] param = (object[])pDataIN;
                object[] p_arrOutput;
                int respuesta = com.EjecutarSQL(param, out p_arrOutput, out pStError);
                pDataOUT = p_arrOutput;
                return respuesta;
            } catch (TimeoutException e) {
                throw new COMException(e.GetType().FullName + "  " + Message);
            } catch (Exception e) {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion

        /// <summary>
        /// Each call stores the values, aborts any existing channel and creates a fresh one, so it
        /// serves both for the first connection and for InicializaServer's reconnect.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB) {
            g_valueA = valueA;
            g_valueB = valueB;
            // Abort rather than Close, so an old channel that is already faulted is dropped
            // without throwing.
            if (com != null) ((IClientChannel)com).Abort();
            com = new KactusDiscovery.ServiceWrapper<KNmRcaltBD.ServiceReference.IKNmRcaltWCF>(valueA, valueB).Channel;
        }



        #region IDisposable Members

        void OnChannelFaulted(object sender, EventArgs e) { }
        /// <summary>
        /// Close lets a healthy channel shut down gracefully. Close on a faulted channel would
        /// throw, so that case uses Abort.
        /// </summary>
        public void  Dispose() {
            if (com != null) {
                if (((IClientChannel)com).State == CommunicationState.Faulted) {
                    ((IClientChannel)com).Abort();
                }
                else {
                    ((IClientChannel)com).Close();
                }
            }                        
        }

        #endregion
    }
}
