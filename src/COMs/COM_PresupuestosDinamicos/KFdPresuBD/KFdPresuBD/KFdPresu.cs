/*
 * Lets COM clients reach a sessionful WCF service: each Midas IAppServer data-provider call and
 * each custom operation is forwarded to the channel held in com. Set_Appserver must run first to
 * build that channel from its two values, and ProgramLogin should follow. Both calls save their
 * inputs in fields so that InicializaServer can rebuild the channel and log in again after a
 * communication failure. Every method turns service exceptions into COMException. Some methods, on
 * CommunicationException, rebuild the session and repeat the call once. Dispose closes the
 * channel, or aborts it if it has faulted.
 */
using Midas;
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KFdPresuBD.ServiceReference;

namespace KFdPresuBD
{
    /// <summary>
    /// COM clients bind to this interface through its fixed GUID. Changing the GUID or the order of
    /// its members breaks clients that are already registered.
    /// </summary>
    [Guid("F874CAEB-0C0C-460C-B1F0-DD905A0F812A"),
     ComVisible(true)]
    public interface IKFdPresu
    {
        /// <summary>
        /// Must be the first call on a new instance, because every other member uses the channel it
        /// stores in com.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);

        //metodos propios
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// COM creates the class through this GUID and ProgId. AutoDual makes its public members,
    /// including the IAppServer methods, callable both early-bound and late-bound.
    /// </summary>
    [Guid("EB7F2930-2C39-408A-AF2F-7EA1FBA5F53C"),
    ComVisible(true),
    ClassInterface(ClassInterfaceType.AutoDual),
    ProgId("KFdPresuBD.KFdPresu")]
    public class KFdPresu : IKFdPresu, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Each catch clause for FaultException must stay before the CommunicationException clause,
        /// because FaultException derives from it and C# rejects a base-type catch placed ahead of
        /// a derived one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            try
            {
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result from the service is returned as DBNull.Value, so the COM caller
                // receives a null variant rather than an empty reference.
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and replays the saved login, then repeats the update once.
                // This second call is outside the try, so an exception it throws reaches the
                // caller without conversion to COMException.
                this.InicializaServer();
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (TimeoutException error)
            {
                // Rebuilds the session but still fails the call, using the inactivity message, so
                // the caller has to repeat the update.
                this.InicializaServer();
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Normalizes COM inputs before the service call. A null CommandText becomes an empty
            // string, and a DBNull Params becomes "". A Params value that is not an object[] is
            // wrapped in a one-element array. For example, DBNull gives "" and then [""], and the
            // integer 5 gives [5].
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";
            object[] vParams;
            if (Params is object[])
                if (!(Params is System.DBNull))
                    vParams = (object[])Params;
                else
                {
                    vParams = new object[1];
                    vParams[0] = Params;
                }
            else
            {
                vParams = new object[1];
                vParams[0] = Params;
            }

            object result;
            try
            {
                result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                // After the call, the caller's Params is set to an empty string, not to the array
                // that came back from the service.
                Params = "";
                return result;
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] vData;
            // Data must be an object[] or DBNull. Any other value fails this cast before the try
            // is entered, so that error is not wrapped in COMException. DBNull is sent as [""].
            if (!(Data is System.DBNull))
                vData = (object[])Data;
            else
            {
                vData = new object[1];
                vData[0] = "";
            }

            try
            {
                return this.com.AS_DataRequest(ProviderName, vData);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, vData);
            }
            catch (TimeoutException error)
            {
                // No reconnect happens on timeout here. The COM error carries the exception type
                // name followed by the inactivity message.
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and asks once more. An exception from the retry is not converted.
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                // The OwnerData passed to the retry holds whatever the failed first attempt left
                // in it.
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                // Same single reconnect-and-retry as AS_GetParams, with Row and RequestType passed
                // through unchanged.
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        /// <summary>
        /// AS_Execute never retries. Communication failures are reported at once with the
        /// exception's own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)
            {
                throw new COMException(error.Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        /// <summary>
        /// The WCF channel that receives every forwarded call. It is null until Set_Appserver runs,
        /// and it is replaced each time InicializaServer runs.
        /// </summary>
        private KFdPresuBD.ServiceReference.IKFdPresuWCF com;
        public KFdPresu()
        {
        }

        /// <summary>
        /// g_data_in keeps the last login input so InicializaServer can replay it. g_data_out and
        /// g_Txterror receive the replayed login's outputs.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Text appended to the exception type name for timeouts and for some communication
        /// failures. It tells the user the inactivity time was exceeded and asks them to log in
        /// again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Rebuilds the channel from the saved Set_Appserver values and then repeats the saved
        /// login. A login result of 1 is raised as a COMException carrying the returned error text.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_valueA, g_valueB);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, so even a failed login leaves it ready for
                // InicializaServer to replay. The input must be an object[]. Any other value
                // throws InvalidCastException, which the final catch turns into a COMException.
                g_data_in = p_data_in;
                object[] vDataOut;
                int result = this.com.ProgramLogin((object[])p_data_in, out vDataOut, out p_txtError);
                p_data_out = vDataOut;
                return result;
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)
            {
                // Communication failures and timeouts do not throw here. They return 0, put the
                // boxed integer 0 in p_data_out, and put the exception message in p_txtError.
                p_data_out = 0;
                p_txtError = error.Message;
                return 0;
            }
            catch (TimeoutException error)
            {
                p_data_out = 0;
                p_txtError = error.Message;
                return 0;
            }
            catch (Exception error)
            {
                throw new COMException(error.Message);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            // The two values are kept so that InicializaServer can rebuild the channel later. The
            // ServiceWrapper built from them supplies the channel stored in com.
            g_valueA = valueA; g_valueB = valueB;

            ServiceWrapper<IKFdPresuWCF> Client = new ServiceWrapper<IKFdPresuWCF>(valueA, valueB);
            com = Client.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] vDataIn;
            // A DBNull input is sent as the one-element array [""]. Any other value must already
            // be an object[].
            if (pDataIN is System.DBNull)
            {
                vDataIn = new object[1];
                vDataIn[0] = "";
            }
            else
                vDataIn = (object[])pDataIN;

            try
            {
                object[] vDataOut;
                int result = this.com.Generic(vDataIn, out vDataOut);
                pDataOUT = vDataOut;
                return result;
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)
            {
                // Generic never reconnects. Communication failures and timeouts both give the
                // exception type name followed by the inactivity message.
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + error.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)
            {
                // From here to AsignaEmpresa, error texts put two spaces between the exception
                // type name and the message.
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] vDataOut;
                // pArrPrograma is cast inside the try, so a value that is not an array is reported
                // as a COMException.
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out vDataOut);
                pDataOUT = vDataOut;
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The return value is the service's integer result, passed through unchanged.
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The input must be an object[]. A cast failure is wrapped by the final catch,
                // like service errors.
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException error)
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException error)
            {
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] vDataOut;
                int result = this.com.EjecutarSQL((object[])pDataIN, out vDataOut, out pStError);
                pDataOUT = vDataOut;
                return result;
            }
            catch (FaultException error)
            {
                throw new COMException(error.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects, then runs the statement a second time. The statement runs again in
                // full, and any exception from the retry is not converted.
                InicializaServer();

                object[] vDataOut;
                int result = this.com.EjecutarSQL((object[])pDataIN, out vDataOut, out pStError);
                pDataOUT = vDataOut;
                return result;
            }
            catch (TimeoutException error)
            {
                // The session is rebuilt before the error is raised, so a later call from the
                // client can succeed without logging in again.
                InicializaServer();
                throw new COMException(error.GetType().FullName + "  " + Message);
            }
            catch (Exception error)
            {
                throw new COMException(error.GetType().FullName + "  " + error.Message);
            }
        }

        public void Dispose()
        {
            // Does nothing when Set_Appserver was never called. A channel in the Faulted state is
            // aborted, because calling Close on a faulted WCF channel throws. Any other channel is
            // closed gracefully.
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((ICommunicationObject)com).Close();
                }
            }
        }
    }
}
