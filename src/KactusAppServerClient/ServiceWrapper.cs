/*
 * Creates a typed WCF client channel to the KGnDmepxWCF endpoint on the given host and port, over
 * net.tcp without security.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel;

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/KGnDmepxWCF"));
            Channel = factory.CreateChannel();
        }
    }
}
