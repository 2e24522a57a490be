using System.ServiceModel;

namespace KactusDiscovery
{
    /*canal WCF hacia el servidor de aplicaciones: servidor es su nombre y puerto, servicio el nombre del servicio*/
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string servicio)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + servidor + "/" + servicio));
            Channel = factory.CreateChannel();
        }
    }
}
