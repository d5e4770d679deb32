// Stand-in for the WindowsAzure.ServiceBus package (Microsoft.ServiceBus.dll), which NuGet does not serve:
// the Event Hubs members the Platinum message client (019) calls. Batches go to the hub over its HTTPS REST interface.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.ServiceBus
{
    public static class ServiceBusConnectionStringBuilder
    {
        public static string CreateUsingSharedAccessSignature(Uri endpoint, string entityPath, string publisher, string sharedAccessSignature)
        {
            return string.Format("Endpoint={0};EntityPath={1};Publisher={2};SharedAccessSignature={3}", endpoint, entityPath, publisher, sharedAccessSignature);
        }

        /// <summary>
        /// The "Name=value" parts of a connection string; a value may itself hold '=' (a signature does).
        /// </summary>
        internal static Dictionary<string, string> Parse(string connectionString)
        {
            return connectionString.Split(';')
                .Where(part => part.Contains("="))
                .Select(part => part.Split(new[] { '=' }, 2))
                .ToDictionary(pair => pair[0].Trim(), pair => pair[1], StringComparer.OrdinalIgnoreCase);
        }
    }
}
