/*
 * Exposes a remote application-server service to COM clients by forwarding each call through a
 * channel created from a host and port, and turning service errors into COMException.
 * Set_Appserver must run first to build the channel, then ProgramLogin, whose input array and the
 * host and port are kept in fields. When several calls hit a CommunicationException,
 * InicializaServer rebuilds the channel from those saved values, replays the login, and retries
 * the call once. DBNull and non-array arguments are reshaped into object arrays because the
 * service contract expects object[] for most payloads.
 */
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using System;
using KactusDiscovery;
namespace KactusAppServerClient
{
    /// <summary>
    /// COM-visible contract with a fixed GUID, so COM clients can bind to these members by
    /// interface identity; the comments inside group them by the section names used in the class
    /// regions.
    /// </summary>
    [Guid("A82378B8-638F-4083-9374-85E7DA6FA284")]
    [ComVisible(true)]
    public interface IAppServerComBridge
    {
        /// <summary>
        /// Must be called before any other member, because it is what creates the channel used by
        /// every forwarding method.
        /// </summary>
        void Set_Appserver(string host, string port);

        // hgFuncionesGenerales
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN,out object pDataOUT);

        // jrPwstFuncionesGenerales 
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams,
                                                                   string pStTipUsua, string pStCodUsua, 
                                                                   out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);

        // jrPFwEjecutarSQL
        int EjecutarSQL(object pDataIN,out object pDataOUT,out string pStError);
    }


    /// <summary>
    /// The ProgId lets COM clients create the object by name, and AutoDual generates a dual class
    /// interface so both early- and late-bound callers can reach the members.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("87D7BF66-BA47-41EF-AFF8-E74327E0F270")]
    [ProgId("KGnDmepxBD.KGnDmepx")]
    public class AppServerComBridge : IAppServerComBridge, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Text appended after the exception type name when a timeout or, in some methods, a
        /// communication error is reported to the COM caller.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Channel to the remote service; it stays null until Set_Appserver runs and is replaced by
        /// each later call to it.
        /// </summary>
        private KactusAppServerClient.ServiceReference.IAppServerService com;

        /// <summary>
        /// g_data_in holds the last login payload so InicializaServer can replay the same login
        /// after reconnecting; g_data_out only receives that replay's output.
        /// </summary>
        private object g_data_in, g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so a reconnect targets the same endpoint.
        /// </summary>
        private string g_host, g_port;
       
       

        public AppServerComBridge()
        {
            
        }

        /// <summary>
        /// Reconnects and logs in again; relies on Set_Appserver and ProgramLogin having already
        /// filled the saved host, port and login data.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            // ProgramLogin returns 1 both when the service refuses the login and when it cannot be
            // reached, so either case aborts the retry with the reported error text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Builds a fresh channel each time; the previous one held in com is simply
            // overwritten.
            com = new ServiceWrapper<KactusAppServerClient.ServiceReference.IAppServerService>(host, port).Channel;
        }
        #region IAppServer Members

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object vResult;
            try
            {

                // FaultException is caught before CommunicationException because it derives from
                // it; with the order reversed, a service-side fault would trigger a reconnect
                // instead of being reported.
                vResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref   OwnerData);
                // A null result becomes DBNull.Value so the COM caller receives a null variant
                // rather than an empty one.
                if (vResult == null)
                    return DBNull.Value;
                
                return vResult;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Reconnect and retry once; an exception thrown by the retry leaves this method
                // directly, since it is raised inside the catch block and not wrapped in a
                // COMException.
                InicializaServer();
                vResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref  OwnerData);

                if (vResult == null)
                    return DBNull.Value;
                
                return vResult;
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract needs a non-null string and an object array for parameters. DBNull
            // becomes "", and any non-array value is wrapped, so Params = 5 is sent as {5} and
            // DBNull as {""}.
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";
            object[] tempParams;
            // The DBNull test is always true once Params is an object[]; only the array check
            // decides the branch.
            if (Params is object[] && !(Params is System.DBNull))
                tempParams = (object[])Params;
            else
            {
                tempParams = new object[1];
                tempParams[0] = Params;
            }
            object vResult;
            try
            {
                vResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tempParams, ref OwnerData);
                // Params is reset to "" after the call, so the caller does not get back the
                // tempParams array the service may have updated by reference.
                Params = "";
                return vResult;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                vResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tempParams, ref OwnerData);
                Params = "";
                return vResult;


            }
            catch (TimeoutException e)
            {
                // Unlike the other forwarding methods, a timeout here also triggers a reconnect
                // and one retry instead of an error.
                InicializaServer();
                vResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tempParams, ref OwnerData);
                Params = "";
                return vResult;


            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] tempData;
            // Any non-DBNull value is cast directly to object[]; this cast sits outside the try,
            // so a non-array argument surfaces as InvalidCastException, not COMException. DBNull
            // is sent as the one-element array {""}.
            if (!(Data is System.DBNull))
                tempData = (object[])Data;
            else
            {
                tempData = new object[1];
                tempData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, tempData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Same single reconnect-and-retry as AS_ApplyUpdates.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, tempData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference through to the service, so the caller sees
                // whatever the service writes back.
                return com.AS_GetParams(ProviderName, ref  OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Has no reconnect path: a communication error is reported with its message alone.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region hgFuncionesGenerales


        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so InicializaServer replays this payload even when this
                // login attempt fails.
                g_data_in = p_data_in; // guarda 
                // The cast is inside the try, so a non-array argument ends in the general catch
                // and becomes a COMException carrying just the message.
                object[] tmpdata_in = (object[])p_data_in;
                object[] tmpdata_out;
                int implResult = com.ProgramLogin(tmpdata_in, out tmpdata_out, out p_txtError);
                p_data_out = tmpdata_out;

                return implResult;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication and timeout errors are reported through the return value instead
                // of an exception: 1, a boxed 0 as output, and the exception message as the error
                // text; InicializaServer relies on this result of 1.
                p_data_out = 0;
                p_txtError = e.Message;

                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;

                return 1;
            }
            catch (Exception e)
            {

                throw new COMException(e.Message);
            }
        }

          public int Generic(object pDataIN,out object pDataOUT)
        {
            object[] tempData;
            // DBNull is replaced by {""}; any other value must already be an object array.
            if (pDataIN is System.DBNull)
            {
                tempData = new object[1];
                tempData[0] = "";
            }
            else
                tempData = (object[])pDataIN;
            try
            {
                // The same local serves as both input and out argument; it holds the service's
                // output array once the call returns.
                int implResult = com.Generic(tempData,out tempData);
                pDataOUT = tempData;

                return implResult;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No reconnect here: communication errors and timeouts both report the type name
                // followed by the timeout text.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        
        #endregion

        #region jrPwstFuncionesGenerales

        public DateTime BuscarFechaServidor()
        {
            try
            {

                return com.BuscarFechaServidor();

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // In this region error messages put two spaces between the exception type name and
                // the text.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        
        /// <summary>
        /// Forwards a program code; a failure of any kind leaves the method as a COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            

            try
            {
                com.ActualizarSalidas(pStCodProg);
                
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

            
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma,string pStParams,
                                                                   string pStTipUsua,string pStCodUsua,
                                                                   out object pDataOUT)
        {
            
            object[] tempdata_in;

         
            try
            {  
                // The cast is inside the try, so a non-array pArrPrograma also becomes a
                // COMException via the general catch.
                tempdata_in = (object[])pArrPrograma;
                object[] implResult;
                com.BuscarPathProgramaArreglo(tempdata_in,pStParams,pStTipUsua, pStCodUsua,out implResult);
                // The service's out array is returned to the caller unchanged as an object.
                pDataOUT = implResult;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {

            object[] tempdata_in;
            try
            {
            // The integer result of the service is passed straight back to the caller.
            tempdata_in = (object[])pDataIN;
            int implResult = com.GenerarRMT(tempdata_in);
            return implResult;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        
        public void AsignaEmpresa(object pDataIN)
        {

            object[] tempdata_in;
            try
            {
            // Like GenerarRMT, but with no result; only the payload cast and the call can fail.
            tempdata_in = (object[])pDataIN;
            com.AsignaEmpresa(tempdata_in);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
       

        #region jrPFwEjecutarSQL
         
            /// <summary>
            /// The only method in these regions that reconnects on a communication error, using the
            /// same single retry as the provider methods.
            /// </summary>
            public int EjecutarSQL(object pDataIN,out object pDataOUT,out string pStError)
            {
            
                object[] tempdata_in;
                object[] tempdata_out;
            
             try
            {
                tempdata_in = (object[])pDataIN;
                int implResult = com.EjecutarSQL(tempdata_in, out tempdata_out, out pStError);
                pDataOUT = tempdata_out;

                return implResult;
            }
                catch (FaultException e)
                {
                    throw new COMException(e.Message);
                }
                catch (CommunicationException)
                {
                    InicializaServer(); 
                    // The input is cast again in this branch; if the retry fails, its exception
                    // leaves the method without being wrapped.
                    tempdata_in = (object[])pDataIN;
                    int implResult = com.EjecutarSQL(tempdata_in, out tempdata_out, out pStError);
                    pDataOUT = tempdata_out;

                    return implResult;
                }
                catch (TimeoutException e)
                {
                    throw new COMException(e.GetType().FullName + "  " + Message);
                }
                catch (Exception e)
                {

                    throw new COMException(e.GetType().FullName + "  " + e.Message);
                }
            }
            

        #endregion


        #region IDisposable Members

        /// <summary>
        /// Releases the channel only if one was created by Set_Appserver.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A channel in the Faulted state must be aborted, since Close on a faulted WCF
                // channel throws; healthy channels are closed.
                if (
                    ((System.ServiceModel.IClientChannel)(this.com)).State ==
                    System.ServiceModel.CommunicationState.Faulted
                    )
                {
                    ((System.ServiceModel.IClientChannel)(this.com)).Abort();
                }
                else
                    ((System.ServiceModel.IClientChannel)(this.com)).Close();
            }
        }
        private void OnChannelFaulted(System.Object sender, System.EventArgs e)
        {
        }

        #endregion
    }
}
