/*
 * Read-only view of a current access point connection: profile, identity, security flag, PHY type,
 * signal strength, Tx and Rx rates, and several error and retry counters.
 */
namespace ZaldeLio
{
   public interface IAccessPointInfoConnected
   {
      string ProfileName { get; }
      string BSSID { get; }
      string SSID { get; }
      int NetworkInterfaceInfoID { get; }  //used to link to INetworkInterfaceInfo class
      bool SecurityEnabled { get; }
      MibeNo.Dot11PhysicalType PhysicalType { get; }
      int SignalStrength { get; }
      int TxRate { get; }
      int RxRate { get; }
      int FCSErrors { get; }
      int DecryptErrors { get; }
      int Retries { get; }
      int TransmissionErrors { get; }
      int PacketErrors { get; }
   }
}
