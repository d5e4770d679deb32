namespace ZaldeLio
{
    /// <summary>
    /// Factory to create IMultiInterfacePriority instances
    /// </summary>
    public class MultiInterfacePriorityFactory
    {
        /// <summary>
        /// Creates an IMultiInterfacePriority
        /// </summary>
        /// <param name="iPriorityNumber">Priority number of the network interface type</param>
        /// <param name="eNetworkInterfaceType_Type">Network interface type</param>
        /// <param name="strMACAddress">The MAC Address</param>
        /// <returns>returns the created IMultiInterfacePriority</returns>
        public static IMultiInterfacePriority CreateMultiInterfacePriority(int iPriorityNumber, MibeNo.NetworkInterfaceType_Type eNetworkInterfaceType_Type, string strMACAddress)
        {
            // The public creation path, since the constructor is internal. The returned object is
            // immutable.
            return new MultiInterfacePriority(iPriorityNumber, eNetworkInterfaceType_Type, strMACAddress);
        }
    }
}
