using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal WCF (net.tcp) hacia el servidor de aplicaciones: valueA es el host y valueB el puerto.
    /// El servicio se llama como el contrato sin su I inicial (IKFdPresuWCF -> KFdPresuWCF).
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            string servicio = typeof(T).Name.Substring(1);
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + servicio);
            // The security mode has to match the service's binding, or the net.tcp handshake
            // fails. With None, messages travel neither signed nor encrypted.
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), direccion);
            this.Channel = fabrica.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
