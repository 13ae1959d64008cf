// Stand-in for the application server that serves IKNmRcaltWCF, which can't be had here: a
// console host, run with mono, that answers every call from its inputs and its session's state.
// No database is behind it and it runs no SQL. Usage: mono AppServer.exe PORT
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Xml;
using KNmRcaltBD.ServiceReference;

namespace AppServer {
    /// <summary>
    /// Serves IKNmRcaltWCF over net.tcp on loopback for the tests. One Server instance per session
    /// holds the user, the company, the program codes and the rows for each provider, so a new
    /// session or a restarted process starts empty. Every call except ProgramLogin and
    /// BuscarFechaServidor faults until that session has logged in. Formatter gives each operation
    /// a dispatch formatter that reads and writes its parts with object[] as a known type. Faults
    /// turns each exception into a fault that carries its message and the request's MessageId.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    class Server : IKNmRcaltWCF {
        string user, company;
        readonly List<string> salidas = new List<string>();
        readonly Dictionary<string, List<object>> rows = new Dictionary<string, List<object>>();

        static string First(object[] values) => values == null || values.Length == 0 ? null : values[0] as string;

        void LoggedIn() {
            if (user == null) throw new FaultException("no login in this session");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError) {
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(First(pDataIN))) {
                pStError = "login without a user";
                return 1;
            }
            user = First(pDataIN);
            pDataOUT = new object[] { user };
            return 0;
        }

        public DateTime BuscarFechaServidor() => DateTime.Now;

        public void AsignaEmpresa(object[] pDataIN) {
            LoggedIn();
            if (string.IsNullOrEmpty(First(pDataIN))) throw new FaultException("no company given");
            company = First(pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError) {
            LoggedIn();
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(First(pDataIN))) {
                pStError = "empty SQL statement";
                return 1;
            }
            pDataOUT = new object[] { user, company, First(pDataIN) };
            return 0;
        }

        public void ActualizarSalidas(string pStCodProg) {
            LoggedIn();
            if (string.IsNullOrEmpty(pStCodProg)) throw new FaultException("no program code given");
            salidas.Add(pStCodProg);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT) {
            LoggedIn();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int GenerarRMT(object[] pDataIN) {
            LoggedIn();
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT) {
            LoggedIn();
            pDataOUT = pArrPrograma.Select(programa => (object)("/" + pStTipUsua + "/" + pStCodUsua + "/" + programa + "?" + pStParams)).ToArray();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
            LoggedIn();
            if (!rows.ContainsKey(ProviderName)) rows[ProviderName] = new List<object>();
            rows[ProviderName].AddRange((object[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData) {
            LoggedIn();
            List<object> provider;
            object[] records = rows.TryGetValue(ProviderName, out provider) ? provider.Take(Count < 0 ? provider.Count : Count).ToArray() : new object[0];
            RecsOut = records.Length;
            return records;
        }

        public object AS_GetProviderNames() {
            LoggedIn();
            return string.Join(",", rows.Keys);
        }

        public object AS_DataRequest(string ProviderName, object[] Data) {
            LoggedIn();
            return Data;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData) {
            LoggedIn();
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
            LoggedIn();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
            LoggedIn();
            if (string.IsNullOrEmpty(CommandText)) throw new FaultException("empty CommandText");
        }
    }

    /// <summary>
    /// Mono's own formatter ignores ServiceKnownType: this one reads and writes every part with
    /// object[] as a known type. Mono hands it the inputs (in and ref) and the outputs (ref and out).
    /// </summary>
    class Formatter : IOperationBehavior, IDispatchMessageFormatter {
        MethodInfo method;
        string replyAction;

        public void ApplyDispatchBehavior(OperationDescription operation, DispatchOperation dispatch) {
            dispatch.Formatter = new Formatter { method = typeof(IKNmRcaltWCF).GetMethod(operation.Name), replyAction = dispatch.ReplyAction };
        }

        public void AddBindingParameters(OperationDescription operation, BindingParameterCollection parameters) { }
        public void ApplyClientBehavior(OperationDescription operation, ClientOperation client) { }
        public void Validate(OperationDescription operation) { }

        static DataContractSerializer Serializer(Type type, string name) =>
            new DataContractSerializer(type.IsByRef ? type.GetElementType() : type, name, "http://kactus", new[] { typeof(object[]) });

        public void DeserializeRequest(Message message, object[] parameters) {
            XmlDictionaryReader reader = message.GetReaderAtBodyContents();
            reader.ReadStartElement(method.Name, "http://kactus");
            int i = 0;
            foreach (ParameterInfo parameter in method.GetParameters().Where(p => !p.IsOut))
                parameters[i++] = Serializer(parameter.ParameterType, parameter.Name).ReadObject(reader, true);
        }

        public Message SerializeReply(MessageVersion version, object[] parameters, object result) {
            var body = new System.IO.MemoryStream();
            using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateTextWriter(body)) {
                writer.WriteStartElement(method.Name + "Response", "http://kactus");
                if (method.ReturnType != typeof(void))
                    Serializer(method.ReturnType, method.Name + "Result").WriteObject(writer, result);
                int i = 0;
                foreach (ParameterInfo parameter in method.GetParameters().Where(p => p.ParameterType.IsByRef))
                    Serializer(parameter.ParameterType, parameter.Name).WriteObject(writer, parameters[i++]);
                writer.WriteEndElement();
            }
            return Message.CreateMessage(version, replyAction, XmlDictionaryReader.CreateTextReader(body.ToArray(), XmlDictionaryReaderQuotas.Max));
        }
    }

    /// <summary>
    /// Sends each exception's text as a fault that Mono can write and the .NET client matches to its request.
    /// </summary>
    class Faults : IServiceBehavior, IErrorHandler {
        public bool HandleError(Exception error) => true;

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault) {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Receiver"), new FaultReason(error.Message)), "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host) {
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers) dispatcher.ErrorHandlers.Add(this);
        }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }
        public void Validate(ServiceDescription description, ServiceHostBase host) { }
    }

    static class Program {
        static void Main(string[] args) {
            var host = new ServiceHost(typeof(Server));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmRcaltWCF), new NetTcpBinding(SecurityMode.None),
                new Uri("net.tcp://localhost:" + args[0] + "/KNmRcalt"), new Uri("net.tcp://127.0.0.1:" + args[0] + "/KNmRcalt"));
            foreach (OperationDescription operation in endpoint.Contract.Operations) operation.Behaviors.Add(new Formatter());
            host.Description.Behaviors.Add(new Faults());
            host.Open();
            Console.WriteLine("listening on " + endpoint.Address);
            while (true) Thread.Sleep(Timeout.Infinite);
        }
    }
}
