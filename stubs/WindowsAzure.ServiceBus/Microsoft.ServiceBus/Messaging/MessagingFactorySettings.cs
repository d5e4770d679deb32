// Stand-in for the WindowsAzure.ServiceBus package (Microsoft.ServiceBus.dll), which NuGet does not serve:
// the Event Hubs members the Platinum message client (019) calls. Batches go to the hub over its HTTPS REST interface.
namespace Microsoft.ServiceBus.Messaging
{
    public class MessagingFactorySettings
    {
        public TransportType TransportType { get; set; }

        public TokenProvider TokenProvider { get; set; }
    }
}
