using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Crea el canal de sesión hacia el servicio WCF del servidor de aplicaciones
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Canal hacia net.tcp://{host}:{puerto}/{nombre del contrato}
        /// </summary>
        public T Channel { get; }

        public ServiceWrapper(string host, string port)
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            var address = new EndpointAddress($"net.tcp://{host}:{port}/{typeof(T).Name}");
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
