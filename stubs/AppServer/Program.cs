// Stand-in for the app server: hosts IKNmPreduWCF with Mono's WCF at
// net.tcp://127.0.0.1:PORT/IKNmPreduWCF until the process is killed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Xml;
using KNmPreduBD.ServiceReference;

namespace AppServer
{
    class Program
    {
        static void Main(string[] args)
        {
            string address = "net.tcp://127.0.0.1:" + args[0] + "/IKNmPreduWCF";
            var host = new ServiceHost(typeof(KNmPreduService));
            var endpoint = host.AddServiceEndpoint(typeof(IKNmPreduWCF), new NetTcpBinding(SecurityMode.None), address);

            // Mono's server ignores [ServiceKnownType(typeof(object[]))]: each operation gets a
            // serializer that knows object[].
            foreach (var operation in endpoint.Contract.Operations)
            {
                var behavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Remove(behavior);
                operation.Behaviors.Add(new ObjectArraySerializerBehavior(operation));
            }

            host.Open();
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(new RelatedFaultHandler());
            }
            Console.WriteLine("AppServer listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// Serializer behavior that passes object[] as a known type.
    /// </summary>
    class ObjectArraySerializerBehavior : DataContractSerializerOperationBehavior
    {
        public ObjectArraySerializerBehavior(OperationDescription operation) : base(operation)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }

        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }
    }

    /// <summary>
    /// Builds the fault with the exception's message and relates it to the request, which Mono's
    /// faults are not, so that the client matches it with its call.
    /// </summary>
    class RelatedFaultHandler : IErrorHandler
    {
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            var messageFault = MessageFault.CreateFault(new FaultCode("Receiver"), error.Message);
            fault = Message.CreateMessage(version, messageFault, "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }
    }
}
