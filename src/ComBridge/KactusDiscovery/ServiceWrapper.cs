using System.ServiceModel;

namespace KactusDiscovery
{
    /*canal WCF hacia el servidor de aplicaciones: valueA es el servidor y su puerto, valueB el nombre del servicio*/
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }
    }
}
