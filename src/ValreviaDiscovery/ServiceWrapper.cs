using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Builds the client channel to the application server at net.tcp://host:port/. Net.tcp because
    /// the contract requires a session, and the gateway's reconnect expects one that can drop.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            Channel = factory.CreateChannel();
        }
    }
}
