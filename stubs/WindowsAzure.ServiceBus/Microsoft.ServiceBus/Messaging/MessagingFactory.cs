// Stand-in for the WindowsAzure.ServiceBus package (Microsoft.ServiceBus.dll), which NuGet does not serve:
// the Event Hubs members the Platinum message client (019) calls. Batches go to the hub over its HTTPS REST interface.
namespace Microsoft.ServiceBus.Messaging
{
    /// <summary>
    /// A connection to one Service Bus namespace.
    /// </summary>
    public class MessagingFactory
    {
        private readonly string _Address;
        private readonly MessagingFactorySettings _Settings;

        public bool IsClosed { get; private set; }

        private MessagingFactory(string address, MessagingFactorySettings settings)
        {
            _Address = address;
            _Settings = settings;
        }

        public static MessagingFactory Create(string address, MessagingFactorySettings settings)
        {
            return new MessagingFactory(address, settings);
        }

        public EventHubClient CreateEventHubClient(string path)
        {
            return new EventHubClient(_Address, path, _Settings.TokenProvider.SharedAccessSignature);
        }

        public void Close()
        {
            IsClosed = true;
        }
    }
}
