/*
 * Holds a read-only snapshot of one scanned access point. Each property has a private setter and
 * is assigned once in the internal constructor, so code outside this assembly can read the values
 * through IAccessPointInfo but cannot create or change one. Nothing is parsed, scaled or checked
 * here, and each value is kept exactly as passed in, null strings included.
 */
namespace ZaldeLio
{
    internal class AccessPointInfo : IAccessPointInfo
    {
        public string SSID { get; private set; }
        public string BSSID { get; private set; }
        public int Channel { get; private set; }
        public int SignalStrength { get; private set; }
        public MibeNo.APBand Band { get; private set; }
        public int Score { get; private set; }
        public MibeNo.Dot11PhysicalType PhysicalType { get; private set; }
        public int BSSChannelUtilization { get; private set; }
        public string DataRates { get; private set; }
        public int HT_ChannelWidth { get; private set; }
        public int HT_ShortGuardInterval { get; private set; }
        public int HT_MCS { get; private set; }
        public int HT_SpatialStreams { get; private set; }
        public int HT_MaxDataRate { get; private set; }
        public int VHT_ChannelWidth { get; private set; }
        public int VHT_ShortGuardInterval { get; private set; }
        public int VHT_SUMIMOBeamforming { get; private set; }
        #region Constructors/Destructor
        /// <summary>
        /// Copies each argument straight into the matching property. Many parameters are
        /// neighbouring ints, so a swapped pair at a call site still compiles and puts values in
        /// the wrong properties; keep call sites in this exact order when adding a field.
        /// </summary>
        internal AccessPointInfo(string strSSID, string strBSSID, int iChannel, int iSignalStrength, MibeNo.APBand eBand, int iScore, MibeNo.Dot11PhysicalType ePhysicalType, int iBSSChannelUtilization, string strDataRates, int iHT_ChannelWidth, int iHT_ShortGuardInterval, int iHT_MCS, int iHT_SpatialStreams, int iHT_MaxDataRate, int iVHT_ChannelWidth, int iVHT_ShortGuardInterval, int iVHT_SUMIMOBeamforming)
        {
            SSID                      = strSSID;
            BSSID                     = strBSSID;
            Channel                   = iChannel;
            SignalStrength            = iSignalStrength;
            Band                      = eBand;
            Score                     = iScore;
            PhysicalType              = ePhysicalType;
            BSSChannelUtilization     = iBSSChannelUtilization;
            DataRates                 = strDataRates;
            HT_ChannelWidth           = iHT_ChannelWidth;
            HT_ShortGuardInterval     = iHT_ShortGuardInterval;
            HT_MCS                    = iHT_MCS;
            HT_SpatialStreams         = iHT_SpatialStreams;
            HT_MaxDataRate            = iHT_MaxDataRate;
            VHT_ChannelWidth          = iVHT_ChannelWidth;
            VHT_ShortGuardInterval    = iVHT_ShortGuardInterval;
            VHT_SUMIMOBeamforming     = iVHT_SUMIMOBeamforming;
        }
        #endregion Constructors/Destructor
    }
}
