namespace KactusDiscovery
{
    /// <summary>
    /// Opens a new WCF session channel of contract T on net.tcp://host:port/Name, where Name is
    /// T's name without its leading I. Every wrapper makes its own channel.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            System.ServiceModel.NetTcpBinding binding = new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None);
            System.ServiceModel.EndpointAddress address = new System.ServiceModel.EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name.Substring(1));

            Channel = new System.ServiceModel.ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
