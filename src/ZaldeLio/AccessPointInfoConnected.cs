/*
 * Holds a read-only record of the access point a network interface is connected to, with its link
 * counters. The constructor sets every value once, IAccessPointInfoConnected exposes them, and
 * nothing is validated or converted.
 */
namespace ZaldeLio
{
    internal class AccessPointInfoConnected : IAccessPointInfoConnected
    {
        public string ProfileName { get; private set; }
        public string BSSID { get; private set; }
        public string SSID { get; private set; }
        public int NetworkInterfaceInfoID { get; private set; }
        public bool SecurityEnabled { get; private set; }
        public MibeNo.Dot11PhysicalType PhysicalType { get; private set; }
        public int SignalStrength { get; private set; }
        public int TxRate { get; private set; }
        public int RxRate { get; private set; }
        public int FCSErrors { get; private set; }
        public int DecryptErrors { get; private set; }
        public int Retries { get; private set; }
        public int TransmissionErrors { get; private set; }
        public int PacketErrors { get; private set; }
        #region Constructors/Destructor
        /// <summary>
        /// The constructor takes SSID before BSSID, the reverse of the property order. Both are
        /// strings, so swapping them at a call site compiles without complaint. The constructor is
        /// public, so code outside the assembly can also create instances.
        /// </summary>
        public AccessPointInfoConnected(string strProfileName, string strSSID, string strBSSID, int iNetworkInterfaceInfoID, bool bSecurityEnabled, MibeNo.Dot11PhysicalType ePhysicalType, int iSignalStrength, int iTxRate, int iRxRate, int iFCSErrors, int iDecryptErrors, int iRetries, int iTransmissionErrors, int iPacketErrors)
        {
            ProfileName = strProfileName;
            SSID = strSSID;
            BSSID = strBSSID;
            NetworkInterfaceInfoID = iNetworkInterfaceInfoID;
            SecurityEnabled = bSecurityEnabled;
            PhysicalType = ePhysicalType;
            SignalStrength = iSignalStrength;
            TxRate = iTxRate;
            RxRate = iRxRate;
            FCSErrors = iFCSErrors;
            DecryptErrors = iDecryptErrors;
            Retries = iRetries;
            TransmissionErrors = iTransmissionErrors;
            PacketErrors = iPacketErrors;
        }
        #endregion Constructors/Destructor
    }
}
