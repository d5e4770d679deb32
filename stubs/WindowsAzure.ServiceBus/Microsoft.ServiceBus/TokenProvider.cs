// Stand-in for the WindowsAzure.ServiceBus package (Microsoft.ServiceBus.dll), which NuGet does not serve:
// the Event Hubs members the Platinum message client (019) calls. Batches go to the hub over its HTTPS REST interface.
namespace Microsoft.ServiceBus
{
    /// <summary>
    /// Supplies the shared access signature sent with each request.
    /// </summary>
    public class TokenProvider
    {
        internal string SharedAccessSignature { get; }

        private TokenProvider(string sharedAccessSignature)
        {
            SharedAccessSignature = sharedAccessSignature;
        }

        public static TokenProvider CreateSharedAccessSignatureTokenProvider(string sharedAccessSignature)
        {
            return new TokenProvider(sharedAccessSignature);
        }
    }
}
