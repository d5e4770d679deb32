/*
 * Describes one scanned wireless access point as read-only values: its SSID and BSSID, channel,
 * band, signal strength, score, PHY type, channel utilization and data rates, plus HT and VHT
 * capability fields.
 */
namespace ZaldeLio
{
   public interface IAccessPointInfo
   {
      string SSID { get; }
      string BSSID { get; }
      int Channel { get; }
      int SignalStrength { get; }
      MibeNo.APBand Band { get; }
      int Score { get; }
      MibeNo.Dot11PhysicalType PhysicalType { get; }
      int BSSChannelUtilization { get; }
      string DataRates { get; }
      /// <summary>
      /// HT_ fields carry 802.11n figures and VHT_ fields carry 802.11ac figures, all as plain
      /// ints.
      /// </summary>
      int HT_ChannelWidth { get; }
      int HT_ShortGuardInterval { get; }
      int HT_MCS { get; }
      int HT_SpatialStreams { get; }
      int HT_MaxDataRate { get; }
      int VHT_ChannelWidth { get; }
      int VHT_ShortGuardInterval { get; }
      int VHT_SUMIMOBeamforming { get; }
   }
}
