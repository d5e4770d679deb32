// Stand-in for the WindowsAzure.ServiceBus package (Microsoft.ServiceBus.dll), which NuGet does not serve:
// the Event Hubs members the Platinum message client (019) calls. Batches go to the hub over its HTTPS REST interface.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace Microsoft.ServiceBus.Messaging
{
    /// <summary>
    /// Sends events to one publisher of an event hub: POST https://&lt;namespace&gt;/&lt;hub&gt;/publishers/&lt;publisher&gt;/messages.
    /// </summary>
    public class EventHubSender
    {
        private const string _BatchContentType = "application/vnd.microsoft.servicebus.json";

        private readonly string _Url;
        private readonly string _SharedAccessSignature;

        public bool IsClosed { get; private set; }

        internal EventHubSender(string address, string path, string publisher, string sharedAccessSignature)
        {
            string root = address.Replace("sb:", "https:").TrimEnd('/');
            _Url = string.Format("{0}/{1}/publishers/{2}/messages", root, path, publisher);
            _SharedAccessSignature = sharedAccessSignature;
        }

        public static EventHubSender CreateFromConnectionString(string connectionString)
        {
            Dictionary<string, string> parts = ServiceBusConnectionStringBuilder.Parse(connectionString);

            return new EventHubSender(parts["Endpoint"], parts["EntityPath"], parts["Publisher"], parts["SharedAccessSignature"]);
        }

        public void SendBatch(IEnumerable<EventData> eventDataList)
        {
            if (IsClosed)
            {
                throw new InvalidOperationException("The sender is closed.");
            }

            string json = JsonConvert.SerializeObject(eventDataList.Select(e => e.ToBatchEntry()).ToList());
            using (HttpClient client = new HttpClient())
            using (StringContent content = new StringContent(json, Encoding.UTF8))
            {
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(_BatchContentType);
                client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", _SharedAccessSignature);
                using (HttpResponseMessage response = client.PostAsync(_Url, content).Result)
                {
                    response.EnsureSuccessStatusCode();
                }
            }
        }

        public void Close()
        {
            IsClosed = true;
        }
    }
}
