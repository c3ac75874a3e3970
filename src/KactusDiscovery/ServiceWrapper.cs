namespace KactusDiscovery
{
    /// <summary>
    /// Opens a new WCF session channel of contract T on net.tcp://valueA:valueB/Name, where Name is
    /// T's name without its leading I. Every wrapper makes its own channel.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            System.ServiceModel.NetTcpBinding binding = new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None);
            System.ServiceModel.EndpointAddress address = new System.ServiceModel.EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name.Substring(1));

            Channel = new System.ServiceModel.ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
