using System;
using System.Text.RegularExpressions;

namespace Torritix.Pla.P1.Common.Dto
{
    /// <summary>
    /// An event hub the Platinum service hands out: its namespace, hub, publisher and SAS token.
    /// </summary>
    public class EndPointInfo
    {
        public string NamespaceUrl { get; set; }

        public string EventHubName { get; set; }

        public string Publisher { get; set; }

        public string Token { get; set; }

        public string ProtocolOrder { get; set; }

        public int Priority { get; set; }

        public DateTime CreatedUtc { get; set; }

        /// <summary>
        /// True once the SAS token's expiry (its <c>se</c> field, Unix seconds) has passed, or when there is no token.
        /// </summary>
        public bool HasExpired
        {
            get
            {
                Match expiry = Regex.Match(Token ?? string.Empty, @"(?:^|[&\s])se=(\d+)");
                if (!expiry.Success)
                {
                    return true;
                }

                return DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= long.Parse(expiry.Groups[1].Value);
            }
        }
    }
}
