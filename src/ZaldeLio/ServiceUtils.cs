/*
 * Groups static helpers for interface types: the name conversions forward to BWCServiceController,
 * while decoding a raw packed code builds a NetworkInterfaceType directly.
 */
namespace ZaldeLio
{
    public class ServiceUtils
    {
        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private ServiceUtils()
        {
        }
        public static string GetNetworkInterfaceStringFromType(MibeNo.NetworkInterfaceType_Type networkInterfaceType_Type)
        {
            return BWCServiceController.GetNetworkInterfaceStringFromType(networkInterfaceType_Type);
        }
        public static MibeNo.NetworkInterfaceType_Type GetNetworkInterfaceTypeFromString(string strNetworkInterfaceType)
        {
            return BWCServiceController.GetNetworkInterfaceTypeFromString(strNetworkInterfaceType);
        }
        public static INetworkInterfaceType GetNetworkInterfaceTypeFromRaw(int iNetworkInterfaceType)
        {
            return new NetworkInterfaceType(iNetworkInterfaceType);
        }
    }
}
