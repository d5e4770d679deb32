using MibeNo;

namespace ZaldeLio
{
    /// <summary>
    /// Class to hold the data about the current priority state of a MultiInterface
    /// </summary>
    internal class MultiInterfacePriority : IMultiInterfacePriority
    {
        /// <summary>
        /// The priority of the network interface type
        /// </summary>
        public int PriorityNumber { get; private set; }

        /// <summary>
        /// The network interface type
        /// </summary>
        public NetworkInterfaceType_Type NetworkInterfaceType_Type { get; private set; }
        /// <summary>
        /// The MAC Address
        /// </summary>
        public string MACAddress { get; private set; }

        /// <summary>
        /// Constructs a IMultiInterfacePriority
        /// </summary>
        /// <param name="iPriorityNumber">The priority of the network interface type</param>
        /// <param name="eNetworkInterfaceType_Type">The network interface type</param>
        /// <param name="strMACAddress">The MAC Address</param>
        internal MultiInterfacePriority(int iPriorityNumber, NetworkInterfaceType_Type eNetworkInterfaceType_Type, string strMACAddress)
        {
            // Values are fixed after construction because the setters are private. No validation
            // is done.
            PriorityNumber = iPriorityNumber;
            NetworkInterfaceType_Type = eNetworkInterfaceType_Type;
            MACAddress = strMACAddress;
        }

        /// <summary>
        /// Dumps the network interface object for testing
        /// </summary>
        /// <returns>A string containing the formatted network interface object</returns>
        public virtual string Dump()
        {
            // {0,2:D} right-aligns the priority to width 2, so 3 prints as " 3". For strings the
            // format specifier is ignored and only the width applies. A null MACAddress prints as
            // blanks.
            return string.Format("PriorityNumber:{0,2:D}" + "\t\t" +
                                 "NetworkInterfaceType:{1,20:S}" + "\t\t" +
                                 "MACAddress:{2,20:s}",
                                 PriorityNumber, NetworkInterfaceType_Type.ToString(), MACAddress);
        }
    }
}
