/*
 * Creates a transport-secured net.tcp channel for T at server:port, whose path is T's name minus
 * its first letter, so IKNmLssecWCF gives /KNmLssecWCF.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string port)
        {
            string address = "net.tcp://" + server + ":" + port + "/" + typeof(T).Name.Substring(1);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), address).CreateChannel();
        }
    }
}
