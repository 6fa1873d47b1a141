using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Crea el canal WCF hacia el servidor de aplicaciones.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// The channel that the factory creates, a net.tcp session without security.
        /// </summary>
        public T Channel { get; private set; }

        /// <summary>
        /// valueA is the server's host name or address, valueB its port.
        /// </summary>
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            Channel = factory.CreateChannel();
        }
    }
}
