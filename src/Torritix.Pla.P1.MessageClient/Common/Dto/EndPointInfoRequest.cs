using System.Collections.Specialized;

namespace Torritix.Pla.P1.Common.Dto
{
    /// <summary>
    /// The onboarding request for the device's event hub endpoints.
    /// </summary>
    public class EndPointInfoRequest
    {
        public string Entropy { get; set; }

        public string SerialNumber { get; set; }

        public string GeoID { get; set; }

        public NameValueCollection ToNameValueCollection()
        {
            return new NameValueCollection
            {
                { "Entropy", Entropy },
                { "SerialNumber", SerialNumber },
                { "GeoID", GeoID }
            };
        }
    }
}
