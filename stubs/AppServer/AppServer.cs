// Stand-in for the Kactus application server (the WCF service IKGnDmepxWCF), run under Mono:
// it computes each answer from the call's input and keeps its records in memory.
// Start: mono AppServer.exe PORT; it stops when its standard input ends.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using KactusAppServerClient.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServerService : IAppServerService
    {
        static readonly Dictionary<string, List<object>> Providers = new Dictionary<string, List<object>>();
        bool loggedIn;
        object company;

        void CheckLogin()
        {
            if (!loggedIn)
                throw new FaultException("Sesion no iniciada");
        }

        List<object> Provider(string name)
        {
            CheckLogin();
            List<object> records;
            lock (Providers)
                if (!Providers.TryGetValue(name, out records))
                    throw new FaultException("Proveedor " + name + " no existe");
            return records;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            lock (Providers)
            {
                if (!Providers.ContainsKey(ProviderName))
                    Providers[ProviderName] = new List<object>();
                Providers[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<object> records = Provider(ProviderName);
            object[] result;
            lock (Providers)
                result = (Count >= 0 ? records.Take(Count) : records).ToArray();
            RecsOut = result.Length;
            return result;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (Providers)
                return Providers.Keys.ToArray<object>();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            List<object> records = Provider(ProviderName);
            lock (Providers)
                return records.Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider(ProviderName);
            OwnerData = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            loggedIn = pDataIN.Length == 2 && !string.IsNullOrEmpty(pDataIN[0] as string) && !string.IsNullOrEmpty(pDataIN[1] as string);
            if (!loggedIn)
            {
                pStError = "Usuario o clave invalidos";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0] };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Codigo de programa vacio");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(program => (object)(program + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia vacia";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0], company };
            return 0;
        }
    }

    // Mono builds its serializers without the operation's known types: this one adds object[].
    class KnownTypesSerializerBehavior : DataContractSerializerOperationBehavior
    {
        public KnownTypesSerializerBehavior(OperationDescription operation) : base(operation) { }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, new[] { typeof(object[]) });
        }
    }

    // Mono answers a FaultException with a fault that has no RelatesTo header, and the client then
    // drops the session: this handler sends the fault's reason in a reply to the request.
    class FaultReplyBehavior : IServiceBehavior, IErrorHandler
    {
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            string reason = (error.InnerException ?? error).Message;
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Sender"), reason), null);
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(this);
        }

        public void Validate(ServiceDescription description, ServiceHostBase host) { }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            string address = "net.tcp://localhost:" + args[0] + "/KGnDmepxWCF";
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), address);
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesSerializerBehavior(operation));
            }
            host.Description.Behaviors.Add(new FaultReplyBehavior());
            host.Open();
            Console.WriteLine("AppServer listening on " + address);
            Console.In.ReadToEnd();
            host.Abort();
        }
    }
}
