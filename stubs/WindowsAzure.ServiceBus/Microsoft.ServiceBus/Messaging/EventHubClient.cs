// Stand-in for the WindowsAzure.ServiceBus package (Microsoft.ServiceBus.dll), which NuGet does not serve:
// the Event Hubs members the Platinum message client (019) calls. Batches go to the hub over its HTTPS REST interface.
namespace Microsoft.ServiceBus.Messaging
{
    public class EventHubClient
    {
        private readonly string _Address;
        private readonly string _Path;
        private readonly string _SharedAccessSignature;

        public bool IsClosed { get; private set; }

        internal EventHubClient(string address, string path, string sharedAccessSignature)
        {
            _Address = address;
            _Path = path;
            _SharedAccessSignature = sharedAccessSignature;
        }

        public EventHubSender CreateSender(string publisher)
        {
            return new EventHubSender(_Address, _Path, publisher, _SharedAccessSignature);
        }

        public void Close()
        {
            IsClosed = true;
        }
    }
}
