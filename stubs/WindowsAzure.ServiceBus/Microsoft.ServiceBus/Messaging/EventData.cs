// Stand-in for the WindowsAzure.ServiceBus package (Microsoft.ServiceBus.dll), which NuGet does not serve:
// the Event Hubs members the Platinum message client (019) calls. Batches go to the hub over its HTTPS REST interface.
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.ServiceBus.Messaging
{
    /// <summary>
    /// One event: its body and user properties.
    /// </summary>
    public class EventData
    {
        internal byte[] Body { get; }

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Size of the event as it is sent in a batch.
        /// </summary>
        public long SerializedSizeInBytes
        {
            get
            {
                return Encoding.UTF8.GetByteCount(JsonConvert.SerializeObject(ToBatchEntry()));
            }
        }

        public EventData(byte[] body)
        {
            Body = body;
        }

        internal Dictionary<string, object> ToBatchEntry()
        {
            return new Dictionary<string, object>
            {
                { "Body", Encoding.UTF8.GetString(Body) },
                { "UserProperties", Properties }
            };
        }
    }
}
