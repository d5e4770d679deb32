using System;

namespace Torritix.Pla.P1.Common.Dto
{
    /// <summary>
    /// The Platinum service's order to stop sending for some days.
    /// </summary>
    public class ShutdownPolicy
    {
        public string ServiceStatusCode { get; set; }

        public string ServiceStatusMessage { get; set; }

        public DateTime CreatedUtc { get; set; }

        public DateTime ExpiresUtc { get; set; }

        public int ShutdownDurationInDays { get; set; }

        public bool HasExpired
        {
            get
            {
                return DateTime.UtcNow >= ExpiresUtc;
            }
        }
    }
}
