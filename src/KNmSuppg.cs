/*
 * Adapts a WCF service to COM. KNmSuppg forwards each call to the channel in com, turns COM-style
 * arguments (an object holding an array, or DBNull) into the object[] the contract expects, and
 * rethrows WCF exceptions as COMException. Set_Appserver must run first because it builds the
 * channel; until then com is null, so each call fails in its general catch. ProgramLogin then logs
 * in and keeps its input. On a lost connection, and for a few methods on a timeout, a method calls
 * InicializaServer to rebuild the channel and replay that login, then tries the call once more.
 * Dispose releases the current channel.
 */
namespace KNmSuppgBD
{
    using Midas;
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KNmSuppgBD.ServiceReference;

    /// <summary>
    /// AutoDual exposes every public member to COM clients through a dual interface, and the ProgId
    /// lets those clients create the object by name; the COMExceptions thrown below reach them as
    /// failed calls carrying the message text.
    /// </summary>
    [Guid("A71D1EEA-4233-412E-BDF2-BC176AA83151"), ProgId("KNmSuppgBD.KNmSuppg"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
    public class KNmSuppg : IKNmSuppg, IAppServer, IDisposable
    {
        /// <summary>
        /// Current service channel; Set_Appserver replaces it, and it stays null until
        /// Set_Appserver first runs.
        /// </summary>
        private IKNmSuppgWCF com;
        /// <summary>
        /// Text placed in the COMException when a timeout, or in some methods a communication
        /// failure, ends a call without a retry.
        /// </summary>
        private string inactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login input saved by ProgramLogin so InicializaServer can replay it; the two fields
        /// below only receive the results of that replayed login.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint name and address saved by Set_Appserver so InicializaServer can build the same
        /// channel again.
        /// </summary>
        private string g_endpointName;
        private string g_address;

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must stay first. If
            // it moved, an error reported by the service would trigger a reconnect and a second
            // ApplyUpdates instead of reaching the caller.
            try
            {
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM client receives a Null variant
                // rather than an empty one.
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs inside the catch clause, so an exception from InicializaServer or
                // from the repeated call skips the later clauses and leaves this method as it is,
                // without the COMException wrapping.
                this.InicializaServer();
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (TimeoutException)
            {
                // Unlike most methods here, a timeout also triggers a reconnect and one retry
                // instead of the inactivity message.
                this.InicializaServer();
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataArray;
            // A DBNull Data is sent as the one-element array {""}. Any other value must already be
            // an object[]; otherwise the cast throws InvalidCastException before the try, so that
            // error is not wrapped.
            if (!(Data is DBNull))
            {
                dataArray = (object[])Data;
            }
            else
            {
                dataArray = new object[] { "" };
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, dataArray);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                // Only a communication failure is retried; a timeout ends with the inactivity
                // message.
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, dataArray);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + this.inactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        /// <summary>
        /// Makes no retry. A communication failure passes its own message through, and a timeout
        /// reports the inactivity message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + this.inactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // Retries once after a communication failure, as AS_DataRequest does; a timeout is
                // not retried.
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + this.inactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Takes no arguments and follows the same retry pattern: reconnect and repeat on a
                // communication failure, inactivity message on a timeout.
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + this.inactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is replaced by "" before the call goes to the service.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull Params becomes "" and then, in the else branch, the array {""}. A scalar is
            // wrapped the same way, e.g. Params = 5 is sent as {5}.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] paramArray = new object[1];
            // An object[] is passed through as it is.
            if (Params is object[])
            {
                paramArray = (object[])Params;
            }
            else
            {
                paramArray[0] = Params;
            }
            try
            {
                object records = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                // Params is cleared after every successful call, so any values the service writes
                // back into paramArray are never copied out to the caller.
                Params = "";
                return records;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                // Both retry paths resend the same paramArray, including any values the failed
                // first call may have written into it by ref.
                this.InicializaServer();
                object records = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                Params = "";
                return records;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object records = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                Params = "";
                return records;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row and RequestType go to the service unchanged; only a communication failure is
                // retried.
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + this.inactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        /// <summary>
        /// Makes no retry. Both a communication failure and a timeout report the inactivity
        /// message, here joined to the type name by two spaces.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.inactivityMessage);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.inactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The cast sits inside the try, so a pDataIN that is not an object[] ends as a
                // COMException from the general catch.
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.inactivityMessage);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.inactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] dataOut;
                // A local object[] is needed because an out argument must match the contract's
                // parameter type exactly; it is then widened to the object out parameter.
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.inactivityMessage);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.inactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the server's date and time as the service supplies it; failures are
                // never retried.
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.inactivityMessage);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.inactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataOut;
                // pStError is passed straight to the service call, so the caller receives the
                // service's error text unchanged.
                int result = this.com.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                // Both a communication failure and a timeout reconnect and run the SQL request
                // once more. If the first attempt reached the server before failing, the request
                // may run twice.
                this.InicializaServer();
                object[] dataOut;
                int result = this.com.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object[] dataOut;
                int result = this.com.EjecutarSQL((object[])pDataIN, out dataOut, out pStError);
                pDataOUT = dataOut;
                return result;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer result unchanged; failures are never retried.
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.inactivityMessage);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.inactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;
            // Same DBNull handling as AS_DataRequest: DBNull becomes {""}, and a non-array input
            // throws InvalidCastException outside the try.
            if (pDataIN is DBNull)
            {
                dataIn = new object[] { "" };
            }
            else
            {
                dataIn = (object[])pDataIN;
            }
            try
            {
                object[] dataOut;
                int result = this.com.Generic(dataIn, out dataOut);
                pDataOUT = dataOut;
                return result;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                // Generic is not retried; communication failures and timeouts both report the
                // inactivity message.
                throw new COMException(exception.GetType().FullName + this.inactivityMessage);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + this.inactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        /// <summary>
        /// Called only from catch clauses. A COMException thrown here leaves the calling method
        /// directly, because the sibling catches do not handle exceptions raised inside a catch.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_endpointName, this.g_address);
            // Each retry path relies on this re-login: it rebuilds the channel from the endpoint
            // name and address kept by Set_Appserver and replays the login data kept by ProgramLogin. If
            // neither has run yet, both are null and the rebuild goes ahead with them. A result of
            // 1 aborts the retry with the server's error text.
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
            {
                throw new COMException(this.g_Txterror);
            }
        }

        /// <summary>
        /// Empty handler; nothing attaches it.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is saved before the call, so even a login that fails is replayed by a
                // later InicializaServer. During that replay g_data_in is simply assigned to
                // itself.
                this.g_data_in = p_data_in;
                object[] dataOut;
                int result = this.com.ProgramLogin((object[])p_data_in, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return result;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                // The connection failure is returned as a failed login (1 with the message in
                // p_txtError) rather than thrown, so InicializaServer stops its retry.
                p_data_out = 0;
                p_txtError = exception.Message;
                return 1;
            }
            catch (TimeoutException exception)
            {
                // A timeout is handled like a connection failure: 0 goes in p_data_out and the
                // message in p_txtError. ProgramLogin never retries itself, since its retry path
                // would call ProgramLogin again.
                p_data_out = 0;
                p_txtError = exception.Message;
                return 1;
            }
            catch (Exception exception)
            {
                // A cast failure on p_data_in or a null com ends here, with only the exception's
                // message and no type name.
                throw new COMException(exception.Message);
            }
        }

        public void Set_Appserver(string endpointName, string address)
        {
            // The endpoint and address are stored before the channel is built. If building it
            // throws, these fields hold the new values while com keeps the old channel.
            this.g_endpointName = endpointName;
            this.g_address = address;
            
            // The previous channel is aborted once the new one stands, so its connection is not
            // left open; Dispose releases the newest one.
            IKNmSuppgWCF previous = this.com;
            // The channel object is cast to IClientChannel later, both here and in Dispose, so it
            // must also implement that interface.
            this.com = new KactusDiscovery.ServiceWrapper<IKNmSuppgWCF>(endpointName, address).Channel;
            if (previous != null)
            {
                ((IClientChannel) previous).Abort();
            }
        }

        public void Dispose()
        {
            if (this.com != null)
            {
                // A faulted WCF channel cannot be closed gracefully, because Close would throw, so
                // it is aborted. Any other state gets an orderly Close.
                if (((IClientChannel) this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel) this.com).Abort();
                }
                else
                {
                    ((IClientChannel) this.com).Close();
                }
            }
        }
    }
}
