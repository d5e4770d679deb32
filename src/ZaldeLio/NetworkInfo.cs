using System;

namespace ZaldeLio
{
    /// <summary>
    /// Class to hold the data about a network (local network card) 
    /// </summary>
    internal class NetworkInfo : INetworkInfo
    {
        /// <summary>
        /// Explicit backing fields let the setters compare old and new values before marking the
        /// object Dirty.
        /// </summary>
        private long _lBandwidthUp;
        private long _lBandwidthDown;

        /// <summary>
        /// The network's MAC address
        /// </summary>
        public string MACAddress { get; private set; }

        /// <summary>
        /// The network's name
        /// </summary>
        public string Name { get; private set; }


        /// <summary>
        /// The manufacturer name
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The network's unique id (only unique when loaded)
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Indicates if the network is connected
        /// </summary>
        public bool Connected { get; private set; }

        /// <summary>
        /// The network's assigned IPV4 address (null if not connected)
        /// </summary>
        public string IPV4Address { get; private set; }

        /// <summary>
        /// The network's assigned IPV6 address (null if not connected)
        /// </summary>
        public string IPV6Address { get; private set; }

        /// <summary>
        /// The time, in DateTime format, of when the network was last connected. If currently connected, then 
        /// that time is returned
        /// </summary>
        public DateTime TimeLastConnected { get; private set; }

        /// <summary>
        /// Indicates if the Network object has changed since it was last saved
        /// </summary>
        public bool Dirty { get; set; }

        /// <summary>
        /// Current upload bandwidth of all rules associated with the network (in KB/Sec)
        /// </summary>
        public long BandwidthUp
        {
            get { return _lBandwidthUp; }
            set
            {
                // Dirty is set only on a real change. Assigning the current value leaves Dirty as
                // it was.
                if (_lBandwidthUp != value)
                {
                    Dirty = true;
                    _lBandwidthUp = value;
                }
            }
        }

        /// <summary>
        /// Current download bandwidth of all rules associated with the network (in KB/Sec)
        /// </summary>
        public long BandwidthDown
        {
            get { return _lBandwidthDown; }
            set
            {
                if (_lBandwidthDown != value)
                {
                    Dirty = true;
                    _lBandwidthDown = value;
                }
            }
        }

        /// <summary>
        /// Constructs a NetworkInfo
        /// </summary>
        /// <param name="strMACAddress">The network's MAC address</param>
        /// <param name="strName">The network's name</param>
        /// <param name="iID">The network's unique id (only unique when loaded)</param>
        /// <param name="bConnected">Indicates if the network is connected</param>
        /// <param name="strIPV4Address">The network's assigned IPV4 address (null if not connected)</param>
        /// <param name="strIPV6Address">The network's assigned IPV6 address (null if not connected)</param>
        /// <param name="lBandwidthUp">Current upload bandwidth of all rules associated with the network (in KB/Sec)</param>
        /// <param name="lBandwidthDown">Current download bandwidth of all rules associated with the network (in KB/Sec)</param>
        /// <param name="dtTimeLastConnected">The time, in DateTime format, of when the network was last connected.  If currently connected, 
        /// then that time is returned</param>
        internal NetworkInfo(string strMACAddress, string strName, int iID, bool bConnected, string strIPV4Address, string strIPV6Address, long lBandwidthUp, long lBandwidthDown, DateTime dtTimeLastConnected)
        {
            MACAddress = strMACAddress;
            Name = strName;
            ID = iID;
            Connected = bConnected;
            IPV4Address = strIPV4Address;
            IPV6Address = strIPV6Address;
            // These assignments go through the change-detecting setters and may set Dirty to true
            // (for example any nonzero bandwidth). Hence Dirty is reset to false afterwards, so it
            // must stay after them.
            BandwidthUp = lBandwidthUp;
            BandwidthDown = lBandwidthDown;
            TimeLastConnected = dtTimeLastConnected;
            Dirty = false;
            // Starts as an empty string, never null.
            DisplayName = "";
        }

        /// <summary>
        /// Dumps the network object for testing
        /// </summary>
        /// <returns>A string containing the formatted network object</returns>
        public virtual string Dump()
        {
            // bool is not IFormattable, so :B is ignored and Connected prints as True or False.
            // BandwidthUp/Down use width 4. The time prints in the current culture's format.
            return string.Format("MACAddress:{0,40:S}" + "\t\t" +
                                 "Name:{1,40:S}" + "\t\t" +
                                 "DisplayName:{2,40:S}" + "\t\t" +
                                 "ID:{3,4:D}" + "\t\t" +
                                 "Connected:{4,20:B}" + "\t\t" +
                                 "BandwidthUp:{5,4:D}" + "\t\t" +
                                 "BandwidthDown:{6,4:D}" + "\t\t" +
                                 "TimeLastConnected:{7,20:S}",
                                 MACAddress, Name, DisplayName, ID, Connected, BandwidthUp, BandwidthDown, TimeLastConnected.ToString());
        }
    }
}
