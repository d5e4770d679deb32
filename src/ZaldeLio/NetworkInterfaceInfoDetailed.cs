using MibeNo;

namespace ZaldeLio
{
    /// <summary>
    /// Class to hold the data about a network interface
    /// </summary>
    internal class NetworkInterfaceInfoDetailed : NetworkInterfaceInfo, INetworkInterfaceInfoDetailed, INetworkInterfaceInfo
    {
        /// <summary>
        /// Network interface's assigned IPV4 address (null if not connected)
        /// </summary>
        public string IPV4Address { get; private set; }

        /// <summary>
        /// Network interface's assigned IPV6 address (null if not connected)
        /// </summary>
        public string IPV6Address { get; private set; }

        /// <summary>
        /// Network interface's Default Gateway (null if not connected)
        /// </summary>
        public string DefaultGateway { get; private set; }

        /// <summary>
        /// Network interface's Subnet Mask (null if not connected)
        /// </summary>
        public string SubnetMask { get; private set; }

        /// <summary>
        /// Network interface's link speed up
        /// </summary>
        public int LinkSpeedUp { get; private set; }

        /// <summary>
        /// Network interface's link speed down
        /// </summary>
        public int LinkSpeedDown { get; private set; }

        /// <summary>
        /// Network interface's wireless link mode
        /// </summary>
        public WirelessLinkMode WirelessLinkMode { get; private set; }

        /// <summary>
        /// Network interface's APBand
        /// </summary>
        public APBand WirelessAPBand { get; private set; }

        /// <summary>
        /// Network interface's Signal Strength
        /// </summary>
        public int WirelessSignalstrength { get; private set; }

        internal NetworkInterfaceInfoDetailed(string strMACAddress, string strName, int iID, int iNetworkInfoID, int iNetworkInterfaceType, bool bConnected,
                                              string strIPV4Address, string strIPV6Address, string strDefaultGateway, string strSubnetMask, int iLinkSpeedUp, int iLinkSpeedDown, 
                                              WirelessLinkMode knWirelessLinkMode, APBand knWirelessAPBand, int iWirelessSignalstrength)
            : base(strMACAddress, strName, iID, iNetworkInfoID, iNetworkInterfaceType, bConnected)
        {
            IPV4Address = strIPV4Address;
            IPV6Address = strIPV6Address;
            DefaultGateway = strDefaultGateway;
            SubnetMask = strSubnetMask;

            LinkSpeedUp = iLinkSpeedUp;
            LinkSpeedDown = iLinkSpeedDown;
            WirelessLinkMode = knWirelessLinkMode;
            WirelessAPBand = knWirelessAPBand;
            WirelessSignalstrength = iWirelessSignalstrength;
        }

        /// <summary>
        /// Indicates if the interface is the specified type (overriden to include APBand checking)
        /// </summary>
        /// <param name="networkInterfaceType_Type">The network interface type to check the interface against</param>
        /// <returns>true if the interface is the specified type, otherwise false</returns>
        public new bool IsType(NetworkInterfaceType_Type networkInterfaceType_Type)
        {
            bool bReturn = base.IsType(networkInterfaceType_Type);

            if (bReturn)
            {
                switch (networkInterfaceType_Type)
                {
                    case NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_5GHZ:
                        bReturn = ((networkInterfaceType_Type == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_5GHZ) && (WirelessAPBand == APBand.APBand_5GHz));
                        break;

                    case NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_2_4GHZ:
                        bReturn = ((networkInterfaceType_Type == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_2_4GHZ) && (WirelessAPBand == APBand.APBand_24GHz));
                        break;

                    default:
                        bReturn = base.IsType(networkInterfaceType_Type);
                        break;
                }
            }

            return bReturn;
        }

        /// <summary>
        /// Dumps the network interface object for testing
        /// </summary>
        /// <returns>A string containing the formatted network interface object</returns>
        public override string Dump()
        {
            string strBaseValue = base.Dump();

            string strValue =           string.Format("IPV4Address:{0,20:S}" + "\t\t" +
                                                      "IPV6Address:{1,20:S}" + "\t\t" +
                                                      "DefaultGateway:{2,20:S}" + "\t\t" +
                                                      "SubnetMask:{3,20:S}" + "\t\t" +
                                                      "LinkSpeedUp:{4,4:D}" + "\t\t" +
                                                      "LinkSpeedDown:{5,4:D}" + "\t\t" +
                                                      "WirelessLinkMode:{6,20:S}" + "\t\t" +
                                                      "WirelessAPBand:{7,20:S}" + "\t\t" +
                                                      "WirelessSignalstrength:{8,4:D}",
                                                      IPV4Address, IPV6Address, DefaultGateway, SubnetMask, LinkSpeedUp, LinkSpeedDown, WirelessLinkMode.ToString(), WirelessAPBand.ToString(), WirelessSignalstrength);

            return strBaseValue + " " + strValue;
        }
    }
}
