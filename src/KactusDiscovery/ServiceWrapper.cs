using System.ServiceModel;

namespace KactusDiscovery {
    /// <summary>
    /// Makes the WCF channel to the application server at net.tcp://{valueA}/{valueB}: valueA is
    /// its host:port, valueB its service name. NetTcpBinding, because the contract requires a session.
    /// </summary>
    public class ServiceWrapper<T> {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB) {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB)).CreateChannel();
        }
    }
}
