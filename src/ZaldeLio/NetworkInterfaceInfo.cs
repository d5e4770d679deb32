using MibeNo;

namespace ZaldeLio
{
    /// <summary>
    /// Class to hold the data about a network interface
    /// </summary>
    internal class NetworkInterfaceInfo : INetworkInterfaceInfo
    {
        /// <summary>
        /// The network interface's MAC address
        /// </summary>
        public string MACAddress { get; private set; }

        /// <summary>
        /// The network interface's name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The network interface's unique id (only unique when loaded)
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// The network interface's associated network id
        /// </summary>
        public int NetworkInfoID { get; set; }

        /// <summary>
        /// The network interface's network interface type object (information about the type)
        /// </summary>
        /// <remarks>This is used to determine the type of network interface (wireless/wired)</remarks>
        public INetworkInterfaceType NetworkInterfaceType { get; private set; }

        /// <summary>
        /// The network interface's display network interface type (what is to be displayed as the network interface type)
        /// </summary>
        public string DisplayNetworkInterfaceType { get; set; }

        /// <summary>
        /// Indicates if the network interface is connected
        /// </summary>
        public bool Connected { get; private set; }

        /// <summary>
        /// Constructs a NetworkInterfaceInfo with additional values
        /// </summary>
        /// <param name="strMACAddress">The network interface's MAC address</param>
        /// <param name="strName">The network interface's name</param>
        /// <param name="iID">The network interface's unique id (only unique when loaded)</param>
        /// <param name="iNetworkInfoID">The network interface's associated network id</param>
        /// <param name="iNetworkInterfaceType">The network's network interface type object (information about the type)</param>
        /// <param name="bConnected">Indicates if the network is connected</param>
        internal NetworkInterfaceInfo(string strMACAddress, string strName, int iID, int iNetworkInfoID, int iNetworkInterfaceType, bool bConnected)
        {
            MACAddress = strMACAddress;
            Name = strName;
            ID = iID;
            NetworkInfoID = iNetworkInfoID;
            NetworkInterfaceType = new NetworkInterfaceType(iNetworkInterfaceType);
            Connected = bConnected;
            DisplayNetworkInterfaceType = "";
        }

        /// <summary>
        /// Constructs a NetworkInterfaceInfo
        /// </summary>
        /// <param name="strMACAddress">The network interface's MAC address</param>
        /// <param name="strName">The network interface's name</param>
        /// <param name="iID">The network interface's unique id (only unique when loaded)</param>
        /// <param name="iNetworkInfoID">The network interface's associated network id</param>
        /// <remarks>Builds reasonable defaults for other values (unknown network interface type and disconnected)</remarks>
        internal NetworkInterfaceInfo(string strMACAddress, string strName, int iID, int iNetworkInfoID)
        {
            MACAddress = strMACAddress;
            Name = strName;
            ID = iID;
            NetworkInfoID = iNetworkInfoID;
            NetworkInterfaceType = new NetworkInterfaceType();
            Connected = false;
            DisplayNetworkInterfaceType = "";
        }

        /// <summary>
        /// Indicates if the interface is wireless
        /// </summary>
        /// <returns>true if the interface is wireless, otherwise false</returns>
        public bool IsWireless()
        {
            return NetworkInterfaceType.IsType(NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS);
        }

        /// <summary>
        /// Indicates if the interface is wired
        /// </summary>
        /// <returns>true if the interface is wired, otherwise false</returns>
        public bool IsWired()
        {
            return NetworkInterfaceType.IsType(NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED);
        }

        /// <summary>
        /// Indicates if the interface is the specified type
        /// </summary>
        /// <param name="networkInterfaceType_Type">The network interface type to check the interface against</param>
        /// <returns>true if the interface is the specified type, otherwise false</returns>
        public bool IsType(NetworkInterfaceType_Type networkInterfaceType_Type)
        {
            return NetworkInterfaceType.IsType(networkInterfaceType_Type);
        }

        /// <summary>
        /// Indicates if the interface is the specified device
        /// </summary>
        /// <param name="networkInterfaceType_Device">The network interface type to check the interface against</param>
        /// <returns>true if the interface is the specified device, otherwise false</returns>
        public bool IsDevice(NetworkInterfaceType_Device networkInterfaceType_Device)
        {
            return NetworkInterfaceType.IsDevice(networkInterfaceType_Device);
        }

        /// <summary>
        /// Dumps the network interface object for testing
        /// </summary>
        /// <returns>A string containing the formatted network interface object</returns>
        public virtual string Dump()
        {
            return string.Format("MACAddress:{0,40:S}" + "\t\t" +
                                 "Name:{1,40:S}" + "\t\t" +
                                 "ID:{2,4:D}" + "\t\t" +
                                 "NetworkInfoID:{3,4:D}" + "\t\t" +
                                 "NetworkInterfaceType:{4,20:S}" + "\t\t" +
                                 "Connected:{5,20:B}",
                                 MACAddress, Name, ID, NetworkInfoID, NetworkInterfaceType.ToString(), Connected);
        }
    }
}
