/*
 * A Wi-Fi adapter shown as its description and current WifiInterfaceState.
 */
namespace ZaldeLio
{
   public interface IWifiNetworkInterfaceInfo
   {
      string Description { get; }
      MibeNo.WifiInterfaceState WifiInterfaceState { get; }
      string Dump();
   }
}
