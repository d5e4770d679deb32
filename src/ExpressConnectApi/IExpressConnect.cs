/*
 * Declares the public contract of the library. IExpressConnect is the root object, exposing an
 * array of IAPS objects that each carry their own Adapter properties, a single ILB, and global
 * settings as properties. Several settings come in pairs of a List and a string with a Json
 * suffix. Events flow back to the caller through an IExpressConnectNotifyClient given to the
 * set-only NotificationClient property.
 */
using System.Collections.Generic;
using System.ServiceProcess;  // Add reference to System.ServiceProcess.dll.

namespace ExpressConnectApi
{
    /// <summary>
    /// Values are fixed explicitly at 0, 1 and 2, so their numbers stay stable if members are
    /// reordered or cast to and from integers.
    /// </summary>
    public enum PassiveModeState
    {
        Disabled           = 0,
        InternalEvent      = 1,
        Popup              = 2
    }

    public interface IAPS
    {
        bool Enabled { get; set; }
        string AdapterGuid { get; }
        bool AdapterEnabled { get; }
        bool RadioEnabled { get; }
        bool VPNInhibited { get; }
        bool AirplaneModeInhibited { get; }
        string AdapterName { get; }
        string AdapterDescription { get; }
        string AdapterMac { get; }
        string AdapterHighestPHYClass { get; }
        List<string> GetBssidsForNetwork(string ssid);
        /// <summary>
        /// Two overloads; the one taking ref string reason lets the implementation hand back text
        /// along with the bool, while profile_xml and save_profile default to an empty string and
        /// false.
        /// </summary>
        bool ConnectAP(string ssid, string bssid, string profile_xml = "", bool save_profile = false);
        bool ConnectAP(ref string reason, string ssid, string bssid, string profile_xml = "", bool save_profile = false);
        bool PreferPrivateEnabled { get; set; }
        bool LatchToPrivateEnabled { get; set; }
        bool ForceAutoConnectEnabled { get; set; }
        PassiveModeState PassiveMode { get; set; }
        ulong  ScanInterval { get; set; }
        ulong LQCThreshold { get; set; }
        ulong ScoreThreshold { get; set; }
        ScoreConfigParameterSet ScoreConfiguration { get; set; }
        ScoreConfigParameterSet DefaultScoreConfiguration { get; }
        string StatusMessage { get; }
        string CurrentNetwork { get; }
        string CurrentNetworkSsid { get; }
        string CurrentNetworkBssid { get; }
        ulong ConnectedLinkRateTX { get; }
        ulong ConnectedLinkRateRX { get; }
        string CurrentConnectStatus { get; }
        string SuggestedNetwork { get; }
        string SuggestedNetworkSSID { get; }
        string SuggestedNetworkBSSID { get; }
        string SuggestedNetworkReason { get; }
        List<Candidate> CandidatesList { get; }
        string CandidatesListJson { get; }
        string ProfiledNetworksInRangeJson { get; }
        List<Candidate> NoProfileCandidatesList { get; }
        string NoProfileCandidatesListJson { get; }
        /// <summary>
        /// Set-only: a caller can give its answer to the current suggestion but cannot read it
        /// back.
        /// </summary>
        bool AcceptAPSuggestion { set; }
        bool DeleteProfile(string ssid);
        List<DenylistEntry> Denylist { get; set; }
        string DenylistJson { get; set; }
        List<AllowlistEntry> Allowlist { get; set; }
        string AllowlistJson { get; set; }
    }

    /// <summary>
    /// Has no Adapter members, unlike IAPS, and IExpressConnect exposes only one of these, through
    /// LB.
    /// </summary>
    public interface ILB
    {
        bool IsAvailable { get; }
        bool LBEnabled { get; set; }
        ulong LBWeightMode { get; set; }
        bool LBPaused { get; set; }
    }

    public interface IExpressConnect
    {
        void Bye(int arg);
        string Diag1(int mode);
        bool IsRunning { get; }
        ulong RalveZaMode { get; set; }
        ulong BootCounter { get; }
        ulong IgnoreVPN { get; set; }
        ulong IDET { get; set; }
        bool DBWMEnable { get; set; }
        bool RoamingEnable { get; set; }
        ulong ScoreDiffPercentage { get; set; }
        string ApplicationLog { get; }
        /// <summary>
        /// Set-only like NotificationClient and AcceptAPSuggestion, so there is no getter to read
        /// back what was written.
        /// </summary>
        string UpdateArt { set; }
        string SystemGuid { get; }
        string ProfiledNetworksJson { get; }
        ulong NumberWifiAdapters { get; }
        bool VPNFound { get; }
        ulong APScoreMaxDefault { get; }
        ulong APScoreMaxDefault_AC { get; }
        ulong APScoreMaxDefault_Mid_AC { get; }
        ulong APScoreMaxDefault_Low_AC { get; }
        ulong ServiceEnable { get; set; }
        ulong DBWMProbeMonthBudgetMB { get; set; }
        bool RTAudioMode { get; set; }
        ulong RTAudioModeMbps { get; set; }
        ulong POSTMode { get; set; }
        ulong TelemetryConnectionsCSVFileSizeMB { get; set; }
        ulong EnablePilot { get; }
        ulong Survey1 { get; }
        ulong Survey2 { get; }
        ulong Survey3 { get; }
        ulong InstallTime { get; }
        List<string> NetAllowList { get; }
        string NetAllowListJson { get; }
        List<string> NetDenyList { get; }
        string NetDenyListJson { get; }
        string TelemtrySummaryStatsJson { get; }

        string ToUnicodeString(string str);
        string FromUnicodeString(string unicode_escaped);

        /// <summary>
        /// Set-only; events reach the caller through the OnExpressConnectNotification method of the
        /// object set here.
        /// </summary>
        IExpressConnectNotifyClient NotificationClient { set; }
        IAPS[] APS { get; }
        ILB LB { get; }
    }
    /// <summary>
    /// Implemented by the caller, not the library: one method that receives an ExpressConnectEvent
    /// for each notification.
    /// </summary>
    public interface IExpressConnectNotifyClient
    {
        void OnExpressConnectNotification(ExpressConnectEvent ECEvent);
    }
}
