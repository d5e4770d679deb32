/*
 * Holds a description and an interface state for a Wi-Fi interface, both fixed at construction
 * because their setters are private, and formats them for display through the overridable Dump.
 */
namespace ZaldeLio
{
    using MibeNo;

    class WifiNetworkInterfaceInfo : IWifiNetworkInterfaceInfo
    {
        //--------------------------------------------------------------------------------
        internal WifiNetworkInterfaceInfo(string strDescription, WifiInterfaceState knWifiInterfaceState)
        {
            Description = strDescription;
            WifiInterfaceState = knWifiInterfaceState;
        }
        //--------------------------------------------------------------------------------
        // IWifiNetworkInterfaceInfo
        public string Description { get; private set; }
        public WifiInterfaceState WifiInterfaceState { get; private set; }
        //--------------------------------------------------------------------------------
        public virtual string Dump()
        {
            // Positive alignments right-align the values in fields 40 and 20 characters wide. The
            // state enum is converted to its name first, and the S format part has no effect on
            // string arguments.
            return string.Format("Description:{0,40:S}\t\tWifiInterfaceState:{1,20:S}", 
                                        Description, WifiInterfaceState.ToString());
        }
    }

}
