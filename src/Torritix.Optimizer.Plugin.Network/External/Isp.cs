/*
 * Holds a snapshot of one network connection: gateway MAC address, network name, gateway id,
 * connected flag, IPv4 and IPv6 addresses, upload and download bandwidth, and last-connected time.
 * Every value is supplied once to the constructor and read back through get-only properties, and
 * nothing in the class writes the fields afterwards.
 */
namespace NetworkPlugin.External
{
    // This class holds information about a particular network connection
    internal class Isp
    {
        private string _strGatewayMACAddress;
        private string _strNetworkName;
        private int _iGatewayID;
        private bool _bCurrentlyConnected;
        private string _strIPV4Address;
        private string _strIPV6Address;
        private long _lBandwidthUp;
        private long _lBandwidthDown;
        private long _lTimeLastConnected;

        /// <summary>
        /// Copies each argument into its field as given, with no validation, so null strings or
        /// negative numbers reach the properties unchanged.
        /// </summary>
        public Isp(string macstr, string name, int id, bool connected, string ipv4, string ipv6, long bwup, long bwdown, long lasttimeconnected)
        {
            _strGatewayMACAddress = macstr;
            _strNetworkName = name;
            _iGatewayID = id;
            _bCurrentlyConnected = connected;
            _strIPV4Address = ipv4;
            _strIPV6Address = ipv6;
            _lBandwidthUp = bwup;
            _lBandwidthDown = bwdown;
            _lTimeLastConnected = lasttimeconnected;
        }

        public string strGatewayMACAddress { get { return _strGatewayMACAddress; } }
        public string strNetworkName { get { return _strNetworkName; } }
        public int iGatewayID { get { return _iGatewayID; } }
        public bool bCurrentlyConnected { get { return _bCurrentlyConnected; } }
        public string strIPV4Address { get { return _strIPV4Address; } }
        public string strIPV6Address { get { return _strIPV6Address; } }
        public long lBandwidthUp { get { return _lBandwidthUp; } }
        public long lBandwidthDown { get { return _lBandwidthDown; } }
        public long lTimeLastConnected { get { return _lTimeLastConnected; } }
    }
}
