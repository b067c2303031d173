namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Client of a WCF contract, built from the pair that ClientBase&lt;T&gt; takes: the name of a
    /// client endpoint in the calling program's .config and the remote address.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string endpointName, string address)
        {
            this.Channel = new ChannelFactory<T>(endpointName, new EndpointAddress(address)).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
