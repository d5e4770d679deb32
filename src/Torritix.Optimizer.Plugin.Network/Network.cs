/*
 * Hosts an Optimizer plugin that connects a shared ExpressConnect client and a per-instance
 * ExternalService to the INetwork API, to toasts and to local telemetry files. The constructor
 * restores cached AP-switch data, asks ExpressConnect for server mode and rotates the text log.
 * OnActivate then checks each dependency in turn and, on the first failure, records a soft
 * dependency failure in PluginStateInfo and returns. Only when every check passes does it hook the
 * scheduler and settings events, which OnDeactivate unhooks. ExpressConnect callbacks arrive in
 * OnExpressConnectNotification, which logs them, relays connection and autoswitch data, raises AP
 * suggestion toasts and stores hardware-upgrade advice. Most state is static, and each telemetry
 * file has its own lock guarding its writer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Torritix.Obviria;
using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Extension;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract;
using RalveZa.Contract.Network;
using Torritix.Enterprise.Client.Framework.Communication;
using Torritix.Enterprise.Client.Framework.Scheduler;
using RalveZa.Contract.Common;
using RalveZa.Contract.Settings; //SettingsName
using RalveZa.Contract.Telemetry; // vdo telemetry

using RalveZa.Contract.Toast;
using NetworkPlugin.External;
using NetworkPlugin.Settings;

using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using System.Text;

using System.Net.NetworkInformation;

using ExpressConnectApi;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Globalization;
using System.ServiceProcess;

using System.Runtime.Remoting.Messaging;
using System.Reflection;  // Assembly


namespace NetworkPlugin
{
    /// <summary>
    /// Network exposes INetwork to callers. It also implements IExpressConnectNotifyClient, so the
    /// shared ExpressConnect client calls OnExpressConnectNotification once this instance is
    /// assigned as that client's NotificationClient.
    /// </summary>
    [PluginInfo(
        Name = "NetworkPlugin",
        Version = "1.0",
        Id = "D44CE895-55C5-4209-9D7F-510A2FBBBE86",
        Description = "Rivet Network plugin that integrates with Torritix Optimizer.")
    ]
    public sealed class Network : Plugin<Network>, INetwork, IExpressConnectNotifyClient
    {
        /// <summary>
        /// Static so the static telemetry and parsing helpers can log without an instance.
        /// </summary>
        internal static readonly Torritix.Obviria.Logger.ILog _Logger = LogManager.GetLogger(typeof(Network));

        /// <summary>
        /// Of these names, OnActivate passes only the driver name and the bandwidth manager name to
        /// ServiceController.
        /// </summary>
        internal static readonly string _ecnsdriver = "smbcosvc";
        internal static readonly string _dbwmsvc = "ecdbwm";
        internal static readonly string _ecAnalyticsService = "ExpressConnect Analytics Service";
        internal static readonly string _ecNetworkService = "ExpressConnect Network Service";
        internal static readonly string _ecAPSService = "ExpressConnectService";

        /// <summary>
        /// Scheduler event ID for the one-shot telemetry timer; Scheduler_EventExpired registers it
        /// again after each firing so it behaves like a repeating timer.
        /// </summary>
        private const int ECNS_TIMER_EVENT_ID = 601;

        /// <summary>
        /// Created in OnActivate and kept across later activations; the INetwork pass-through
        /// methods test it for null and return null, an empty list or false rather than throwing.
        /// </summary>
        private ExternalService _ExternalService;

        /// <summary>
        /// Counts Cancel clicks on AP suggestion toasts within this instance. Configure or
        /// ConnectSuggested resets it to 0, and reaching 2 turns EnableToasting off.
        /// </summary>
        private int APSuggestCancelCount;

        /// <summary>
        /// One fixed friendly name for every AP suggestion toast, so the previous suggestion can be
        /// removed from the Action Center by name before a new one is added.
        /// </summary>
        private readonly string APSuggestionToastFriendlyName = "BetterScoringNetwork";

        // ****** TELEMETRY BEGIN ******

        internal static StreamWriter _TelemetryLog = null;
        /// <summary>
        /// Each writer is opened lazily by OpenTelemetryStreamWriter and set back to null whenever
        /// it is closed or its file is deleted; null means the next write reopens the file in
        /// append mode.
        /// </summary>
        internal static StreamWriter _TelemetryStreamCSV = null;
        internal static StreamWriter _TelemetrySystemCSV = null;
        internal static StreamWriter _TelemetryPerformanceCSV = null;
        /// <summary>
        /// OnActivate overwrites this with the GUID read from the analytics database.
        /// BuildTelemtryKVP_HardwareUpgrade sends it as the "GUID" pair.
        /// </summary>
        internal static string _MachineGUID = "{00000000-0000-0000-0000-000000000000}";

        /// <summary>
        /// Created during type initialization, so all instances share one client.
        /// CheckAndResetECAPiForNotification replaces it when the live BootCounter no longer
        /// matches _BootCounterString. Throughout the class, UpdateArt is set to Art.Make(null)
        /// before each property write on this client.
        /// </summary>
        internal static IExpressConnect _ExpressConnect = ExpressConnectFactory.CreateExpressConnect(Art.Make(null), Art.Make(null), Art.Strobe);

        /// <summary>
        /// Taken only around the boot-counter comparison and rebuild in
        /// CheckAndResetECAPiForNotification; OnStart, OnStop, OnUserAction and the notification
        /// handler use _ExpressConnect without it.
        /// </summary>
        internal static Mutex _ExpressConnectMutex = new Mutex();

        /// <summary>
        /// True once this plugin has been assigned as NotificationClient. OnStart and
        /// CheckAndResetECAPiForNotification skip re-assigning while it is set, and OnStop and
        /// OnDeactivate clear it after detaching.
        /// </summary>
        internal static bool NotificationClient_is_set = false;

        /// <summary>
        /// Holds the boot counter text from the last connected "IPC_Connected" pipe event. It is
        /// compared as a string with the live BootCounter.ToString() to decide whether the client
        /// must be rebuilt.
        /// </summary>
        internal static string _BootCounterString = "0";

        internal static IDictionary<string, ECNotificationEventTracker> _EC_EventDictionary = new Dictionary<string, ECNotificationEventTracker>();
        /// <summary>
        /// Receives one SavedExpressConnectEvent per "Hardware" notification of type UpgradeAP or
        /// UpgradeAdapter, always appended under _Saved_EC_Hardware_Upgrade_Lock.
        /// </summary>
        internal static List<SavedExpressConnectEvent> _Saved_EC_Hardware_Upgrade = new List<SavedExpressConnectEvent>();

        // this CAN be a bottleneck under full-throttle stress test which leads to temporary suite deadlock.
        internal static readonly object _Saved_EC_Hardware_Upgrade_Lock = new object();

        /// <summary>
        /// The last autoswitch gain and the new and old network names. They are restored from the
        /// settings cache in the constructor, written by SaveAPSwitchInfo and read by
        /// GetAPSwitchGainInfo, always under _Saved_AP_Switch_Info_Lock.
        /// </summary>
        internal static int _AP_Switch_Info_Score_GainPct = 0;
        internal static string _AP_Switch_Info_New_NetworkName = "";
        internal static string _AP_Switch_Old_Info_NetworkName = "";

        internal static readonly object _Saved_AP_Switch_Info_Lock = new object();

        /// <summary>
        /// Vdo telemetry client.
        /// </summary>
        internal static ITelemetry _Telemetry = null;

        /// <summary>
        /// Default for the telemetry timer period; a value of 0 keeps the timer from being
        /// registered.
        /// </summary>
        public static readonly UInt32 DEFAULT_TelemetryTimerIntervalHours = 24; // hours

        /// <summary>
        /// Changed only through HandleChangeTelemetryTimerInterval, which also re-registers or
        /// unregisters the scheduler event to match.
        /// </summary>
        internal static UInt32 _TelemetryTimerIntervalHours = DEFAULT_TelemetryTimerIntervalHours; // hours

        /// <summary>
        /// Guards _TelemetryLog together with the rotation of Network.log to Network0.log.
        /// </summary>
        internal static readonly Object _Telemetry_LogFile_Lock = new Object();

        /// <summary>
        /// Set once by SetTelemetryLogFileName. Network0.log keeps the previous session's log, and
        /// the _Temp name is the scratch file TrimTelemetryFile writes before swapping it in.
        /// </summary>
        internal static string _TelemetryLogFileName = "";
        internal static string _TelemetryLogFileName0 = "";
        internal static string _TelemetryLogFileName_Temp = "";

        internal static readonly Object _Telemetry_StreamsFile_Lock = new Object();
        /// <summary>
        /// Written as the first line whenever TrimTelemetryFile rewrites the streams CSV, and its
        /// length is subtracted from the byte budget.
        /// </summary>
        internal static readonly string _TelemetryStreamCSVHeader = "ID,NAME,DESCRIPTION,CATEGORY,PRIORITY,STARTTIME,STOPTIME,DURATION,TYPE";
        internal static string _TelemetryStreamsCSVFileName = "";
        internal static string _TelemetryStreamsCSVFileName_Temp = "";

        internal static readonly Object _Telemetry_SystemFile_Lock = new Object();
        internal static readonly string _Telemetry_SystemCSVHeader = "GUID,Country,SystemModel,SystemManufacturer";
        internal static string _TelemetrySystemCSVFileName = "";
        internal static string _TelemetrySystemCSVFileName_Temp = "";

        internal static readonly Object _Telemetry_PerformanceFile_Lock = new Object();
        /// <summary>
        /// Header for the performance CSV; WritePerformanceCSV appends rows without a timestamp
        /// prefix.
        /// </summary>
        internal static readonly string _Telemetry_PerformanceCSVHeader = "GUID,Country,SystemModel,SystemManufacturer,Timestamp,NumberTimesPrioritizedData,NumberTimesBW90,NumberTimesVM,NumberTimesSwitchAP,NumberTimesSwitchNetwork";

        internal static string _TelemetryPerformanceCSVFileName = "";
        internal static string _TelemetryPerformanceCSVFileName_Temp = "";

        /// <summary>
        /// Only existence and size are queried here. The connections CSV size limit is handed to
        /// ExpressConnect through TelemetryConnectionsCSVFileSizeMB.
        /// </summary>
        internal static string _TelemetryConnectionsCSVFileName = "";


        /// <summary>
        /// Filled by SetTelemetryLogFileName; _DOPath is the folder holding the Network*.log files.
        /// </summary>
        internal static string _ApplicationDataPath = "";
        internal static string _NetworkTelemetryFolderPath = "";
        internal static string _DOPath = "";



        // ****** TELEMETRY END ******

        // this is the json containing the semi-colon delimited raw data
        // in response to DataToUI poll for allowed networks
        internal static IDictionary<string, APEntry> _AllowedNetworksJsonForUI_Dict = new Dictionary<string, APEntry>();

        // profiled networks dynamically generated in notification callback handler
        internal static IDictionary<string, int> _ProfiledNetworks_Dict = new Dictionary<string, int>();

        internal static IDictionary<string, int> _Allowlist_Dict = new Dictionary<string, int>();

        /// <summary>
        /// The only category names accepted anywhere in the traffic-priority code; the comparison
        /// is exact and case-sensitive. This order is also the fallback order and the order used to
        /// fill in the remaining names when a single name is promoted.
        /// </summary>
        internal static readonly String[] _DefaultNetworkTrafficCategoriesByPriorityList =
        {
            "Conference", "Streaming", "Cloud"
        };

        /// <summary>
        /// Parallel to the name list but applied by position, not by name.
        /// HandleChangingTrafficPriority gives the first name in the caller's order priority 2, the
        /// second 3 and the third 4.
        /// </summary>
        internal static readonly int[] _DefaultNetworkTrafficCategoryPriorityAssignmentList =
        {
            2, // "Conference"
            3, // "Streaming"
            4, // "Cloud"
        };

        /// <summary>
        /// Bit values combine; for example WIRELESS together with WIRELESS_5GHZ is 0x82, and 0
        /// means no bit is known.
        /// </summary>
        [Flags]
        public enum NetworkInterfaceType_Flags
        {
            NETWORKINTERFACETYPE_TYPE_UNKNOWN = 0,

            NETWORKINTERFACETYPE_TYPE_WIRED = 0x00000001,

            NETWORKINTERFACETYPE_TYPE_WIRELESS = 0x00000002,

            NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC = 0x00000004,

            NETWORKINTERFACETYPE_TYPE_WIRELESS_11AD = 0x00000008,

            NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE = 0x00000010,

            NETWORKINTERFACETYPE_TYPE_WIRELESS_PPP = 0x00000020,

            NETWORKINTERFACETYPE_TYPE_WIRELESS_2_4GHZ = 0x00000040,

            NETWORKINTERFACETYPE_TYPE_WIRELESS_5GHZ = 0x00000080,
        }

        /// <summary>
        /// Keeps the latest "Connected" ConnectionStatus event that arrived while _ExternalService
        /// was still null. OnActivate replays it once and clears it, and a newer event simply
        /// overwrites an older one.
        /// </summary>
        private static ExpressConnectEvent _Early_ConnectionStatus_connected = null;

        // Initializations are run in constructor because the Optimizer
        // could call plugin methods before the plugin is activated
        public Network(IAgent agent)
            : base(agent)
        {
            // Must run before the Settings caches below are read. SetTelemetryLogFileName must
            // precede RotateTelemetryLogFiles because rotation uses the paths it sets.
            Persist.Initialize();

            lock(_Saved_AP_Switch_Info_Lock)
            {
                // Restores the last autoswitch gain saved by SaveAPSwitchInfo, so
                // GetAPSwitchGainInfo answers correctly before any new autoswitch occurs.
                _AP_Switch_Info_Score_GainPct = Settings.Settings.CacheOfGetAPSwitchGainInfoGain.Value;
                _AP_Switch_Info_New_NetworkName = Settings.Settings.CacheOfGetAPSwitchGainInfoTo.Value;
                _AP_Switch_Old_Info_NetworkName = Settings.Settings.CacheOfGetAPSwitchGainInfoFrom.Value;
            }

            SetRalveZaInExpressConnectService();

            SetTelemetryLogFileName();
            // Moves the previous Network.log to Network0.log, so each construction starts a new
            // text log and keeps exactly one older one.
            RotateTelemetryLogFiles();
        }

        protected override IConfigurationHandler CreateConfigurationHandler()
        {
            _Logger.Error("Network: CreateConfigurationHandler");

            return new ConfigurationHandler<ExpressConnectConfig>();
        }

        protected override Torritix.Enterprise.Client.Framework.Settings.ISettingsLocalization CreateSettingsLocalization()
        {
            _Logger.Error("Network: CreateSettingsLocalization");

            // No localization object is supplied to the framework.
            return null;
        }

        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            // The proxy handler receives a lambda rather than the field value, so it sees the
            // ExternalService that OnActivate creates after this handler is built.
            return new SettingsRequestHandler[]
            {
                new ProxySettingsHandler(Settings.ProxySettings.Create(() => _ExternalService), null),
                new StaticSettingsHandler<NetworkPlugin.Settings.Settings>(true)
            };
        }

        /// <summary>
        /// Log files go under CommonApplicationData in Torritix\RalveZa, a folder not created here.
        /// The CSV files go under LocalFolder in network_telemetry, which is created. If any step
        /// throws, the names after it keep their previous values and the error is logged.
        /// </summary>
        private static void SetTelemetryLogFileName()
        {
            try
            {
                _ApplicationDataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                _DOPath = Path.Combine(_ApplicationDataPath, @"Torritix\RalveZa");
                _TelemetryLogFileName = _DOPath + @"\Network.log";
                _TelemetryLogFileName0 = _DOPath + @"\Network0.log";
                _TelemetryLogFileName_Temp = _DOPath + @"\Network_Temp.log";

                _Logger.Info("SetTelemetryLogFileName: Set: _TelemetryLogFileName = " + _TelemetryLogFileName + ", _TelemetryLogFileName0 = " + _TelemetryLogFileName0);

                _NetworkTelemetryFolderPath = Path.Combine(LorveVan.ApplicationData.LocalFolder, "network_telemetry");
                // CreateDirectory succeeds without change when the folder already exists.
                System.IO.Directory.CreateDirectory(_NetworkTelemetryFolderPath);

                _TelemetryStreamsCSVFileName = _NetworkTelemetryFolderPath + @"\NetworkStreams.csv";
                _TelemetryStreamsCSVFileName_Temp = _NetworkTelemetryFolderPath + @"\NetworkStreams_Temp.csv";

                _TelemetrySystemCSVFileName = _NetworkTelemetryFolderPath + @"\NetworkSystem.csv";
                _TelemetrySystemCSVFileName_Temp = _NetworkTelemetryFolderPath + @"\NetworkSystem_Temp.csv";

                _TelemetryPerformanceCSVFileName = _NetworkTelemetryFolderPath + @"\NetworkPerformance.csv";
                _TelemetryPerformanceCSVFileName_Temp = _NetworkTelemetryFolderPath + @"\NetworkPerformance_Temp.csv";

                _TelemetryConnectionsCSVFileName = _NetworkTelemetryFolderPath + @"\NetworkConnections.csv";
            }
            catch (Exception eI)
            {
                String strI = "SetTelemetryLogFileName: Exception - " + eI.Message + " [Failed to set _TelemetryLogFileName/_TelemetryLogFileName0]";
                _Logger.Error(strI);
            }
        }

        internal static void RemoveTelemetryFileFolder()
        {
            try
            {
                // Recursive delete removes every CSV in the folder as well; any failure is only
                // logged.
                System.IO.Directory.Delete(_NetworkTelemetryFolderPath, true);
            }
            catch (Exception eI)
            {
                _Logger.Error("RemoveTelemetryFileFolder: Failed to remove dir " + _NetworkTelemetryFolderPath + " - Exception " + eI.Message);
            }
        }

        private static void RotateTelemetryLogFiles()
        {
            lock (_Telemetry_LogFile_Lock)
            {
                try
                {
                    try
                    {
                        _Logger.Info("RotateTelemetryLogFiles: MOVE FILE: " + _TelemetryLogFileName + " --> " + _TelemetryLogFileName0);
                        // The delete comes first because File.Move throws when the target exists,
                        // while File.Delete of a missing file does not throw.
                        File.Delete(_TelemetryLogFileName0);
                        File.Move(_TelemetryLogFileName, _TelemetryLogFileName0);
                    }
                    catch (Exception)
                    {
                        // On first run there is no Network.log, so the move throws and is logged
                        // as informational.
                        _Logger.Info("InitTelemetryLog: MOVE FILE: no previous file");
                    }
                }
                catch (Exception eT)
                {
                    String strT = "RotateTelemetryLogFiles: Failed to rotate Network log files - " + eT.Message;
                    _Logger.Error(strT);
                }
            }
        }

        internal static bool FileExists(string filename)
        {
            try
            {
                // Any exception is logged and treated as "does not exist".
                return File.Exists(filename);
            }
            catch (Exception e)
            {
                string eS = "FileExists: Failed checking " + filename + " - " + e.Message;
                _Logger.Error(eS);
            }
            return false;
        }

        internal static long FileSize(string filename)
        {
            try
            {
                // FileInfo.Length throws for a missing file; that is caught, so a missing file and
                // an empty file both report 0.
                FileInfo fi = new System.IO.FileInfo(filename);
                return fi.Length;
            }
            catch (Exception e)
            {
                string eS = "FileSize: Failed checking " + filename + " - " + e.Message;
                _Logger.Error(eS);
            }
            return 0;
        }

        private static void DeleteTelemetryFile(string filename)
        {
            try
            {
                File.Delete(filename);
            }
            catch (Exception e)
            {
                String strT = "DeleteTelemetryFile: Failed to delete " + filename + " - " + e.Message;
                _Logger.Error(strT);
            }
        }

        /// <summary>
        /// The writer is passed by ref so the caller's static field receives the opened writer. An
        /// already open writer is left as is. File.AppendText creates the file when missing, and on
        /// failure sw stays null.
        /// </summary>
        internal static void OpenTelemetryStreamWriter(ref StreamWriter sw, string filename)
        {
            try
            {
                if (sw != null)
                {
                    return; // Already opened
                }

                sw = File.AppendText(filename);
            }
            catch (Exception eOp)
            {
                string eS = "OpenTelemetryStreamWriter:[filename " + filename + "] Exception - " + eOp.Message;
                _Logger.Error(eS);
            }
        }

        /// <summary>
        /// A size limit of 0 means "this file is disabled": any open writer is flushed, closed and
        /// nulled, the file is deleted and true is returned so callers skip writing. A nonzero
        /// limit returns false and touches nothing.
        /// </summary>
        internal static bool CheckAndDeleteTelemetryFile(ref StreamWriter sw, string filename, UInt32 sizelimitMB)
        {
            try
            {
                if (sizelimitMB == 0)
                {
                    if (sw != null)
                    {
                        // Close file if it's open
                        sw.Flush();
                        sw.Close();
                        sw = null;
                    }

                    // We are just going to delete it
                    DeleteTelemetryFile(filename);
                    return true;
                }
            }
            catch (Exception eD)
            {
                string eS = "CheckAndDeleteTelemetryFile:[filename " + filename + "] Exception - " + eD.Message;
                _Logger.Error(eS);
            }
            // The result is recomputed here, so an exception while closing still returns true for
            // a zero limit.
            return (sizelimitMB == 0);
        }

        /// <summary>
        /// Keeps the file under its size limit by copying roughly the last lenlimit bytes into
        /// tempfile behind the header, then swapping tempfile in. The writer is closed before the
        /// size test, so with trimming enabled every write ends with the writer closed and the next
        /// write reopens it.
        /// </summary>
        internal static void TrimTelemetryFile(ref StreamWriter sw, string filename, string tempfile, string csvheader, UInt32 sizelimitMB)
        {
            if (CheckAndDeleteTelemetryFile(ref sw, filename, sizelimitMB))
            {
                return;
            }

            if (sw != null)
            {
                // Close file
                sw.Flush();
                sw.Close();
                sw = null;
            }

            // A megabyte counts as 1,000,000 bytes. For the 70-character streams header and a 1 MB
            // limit, lenlimit is 999,930; a 1,200,000-byte file is then read from offset 200,070.
            long lenlimit = sizelimitMB * 1000000L;
            lenlimit -= csvheader.Length;

            try
            {
                FileInfo fi = new System.IO.FileInfo(filename);
                // Files at or below the budget are left as they are, with the writer still closed.
                if (fi.Length <= lenlimit)
                {
                    return;
                }

                try
                {
                    FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    // A negative offset from the end places the reader lenlimit bytes before end
                    // of file, usually in the middle of a line.
                    fs.Seek(-lenlimit, System.IO.SeekOrigin.End);

                    StreamReader tr = new StreamReader(fs);

                    StreamWriter tw = new StreamWriter(tempfile);

                    long totalcopied = 0;
                    // This first read discards the partial line cut by the seek, so the copy
                    // starts on a whole line.
                    string line = tr.ReadLine();
                    // The header is written before the kept lines; for the text log the header is
                    // empty, so a trimmed log starts with a blank line.
                    tw.WriteLine(csvheader);

                    while ((line = tr.ReadLine()) != null)
                    {
                        tw.WriteLine(line);
                        // Counts characters without line breaks, so the logged figure is smaller
                        // than the bytes actually written.
                        totalcopied += line.Length;
                    }

                    tw.Flush();
                    tw.Close();

                    tr.Close();

                    // File.Move does not overwrite an existing file, so the original is deleted
                    // first.
                    File.Delete(filename);
                    File.Move(tempfile, filename);

                    _Logger.Info(String.Format("TrimTelemetryFile: Trimmed File Bytes: {0}", totalcopied));
                }
                catch (Exception eT1)
                {
                    String strT1 = "TrimTelemetryFile: File Exception - " + eT1.Message;
                    _Logger.Error(strT1);
                }
            }
            catch (Exception eT)
            {
                string eS = "TrimTelemetryFile: Exception - " + eT.Message;
                _Logger.Error(eS);
            }
        }

        /// <summary>
        /// Order matters: open (or keep) the writer, handle a zero limit, write the line with an
        /// optional "[yyyy.MM.dd HH:mm:ss.fff]" local-time prefix, flush, then trim. Flushing each
        /// line means the trim step sees the latest row. A write exception is logged and trimming
        /// still runs.
        /// </summary>
        internal static void WriteLineTelemetry(ref StreamWriter sw, UInt32 sizelimitMB, string filename, string tempfile, string csvheader, string line, bool addts = true, bool trim = true)
        {
            try
            {
                OpenTelemetryStreamWriter(ref sw, filename);

                if (CheckAndDeleteTelemetryFile(ref sw, filename, sizelimitMB))
                {
                    return;
                }

                if (sw != null)
                {
                    if (addts)
                    {
                        string timestampStr = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss.fff");
                        sw.WriteLine("[" + timestampStr + "] " + line);
                    }
                    else
                    {
                        sw.WriteLine(line);
                    }

                    sw.Flush();
                }
                else
                {
                    // Reached when AppendText failed; returning here also skips trimming.
                    _Logger.Error("WriteLineTelemetry: sw is null [abort] " + filename);
                    return;
                }
            }
            catch (Exception e)
            {
                String strT = "WriteLineTelemetry: Exception - " + e.Message;
                _Logger.Error(strT);
            }

            if (trim)
            {
                TrimTelemetryFile(ref sw, filename, tempfile, csvheader, sizelimitMB);
            }
        }

        internal static void WriteTelemetryLog(string line, bool addts = true, bool trim = true)
        {
            lock (_Telemetry_LogFile_Lock)
            {
                // empty string is CSV header
                WriteLineTelemetry(ref _TelemetryLog, (UInt32) Settings.Settings.TelemetryLogFileSizeMB.Value, _TelemetryLogFileName, _TelemetryLogFileName_Temp, "", line, addts, trim);
            }
        }

        internal static void WriteStreamsCSV(string line, bool trim = true)
        {
            lock (_Telemetry_StreamsFile_Lock)
            {
                // CSV rows are written without a timestamp so they match the column header.
                WriteLineTelemetry(ref _TelemetryStreamCSV, (UInt32)Settings.Settings.TelemetryStreamCSVFileSizeMB.Value, _TelemetryStreamsCSVFileName, _TelemetryStreamsCSVFileName_Temp, _TelemetryStreamCSVHeader, line, false, trim);
            }
        }

        internal static void WriteSystemCSV(string line, bool trim = true)
        {
            lock (_Telemetry_SystemFile_Lock)
            {
                WriteLineTelemetry(ref _TelemetrySystemCSV, (UInt32)Settings.Settings.TelemetrySystemCSVFileSizeMB.Value, _TelemetrySystemCSVFileName, _TelemetrySystemCSVFileName_Temp, _Telemetry_SystemCSVHeader, line, false, trim);
            }
        }

        /// <summary>
        /// Existence and size probes for the CSV files; failures log and report false or 0.
        /// </summary>
        internal static bool SystemCSVExists()
        {
            return FileExists(_TelemetrySystemCSVFileName);
        }

        internal static long SystemCSVSize()
        {
            return FileSize(_TelemetrySystemCSVFileName);
        }

        internal static bool PerformanceCSVExists()
        {
            return FileExists(_TelemetryPerformanceCSVFileName);
        }

        internal static long PerformanceCSVSize()
        {
            return FileSize(_TelemetryPerformanceCSVFileName);
        }

        internal static bool StreamsCSVExists()
        {
            return FileExists(_TelemetryStreamsCSVFileName);
        }

        internal static long StreamsCSVSize()
        {
            return FileSize(_TelemetryStreamsCSVFileName);
        }

        internal static bool ConnectionsCSVExists()
        {
            return FileExists(_TelemetryConnectionsCSVFileName);
        }

        internal static long ConnectionsCSVSize()
        {
            return FileSize(_TelemetryConnectionsCSVFileName);
        }

        internal static void DeleteSystemCSV()
        {
            // Reuses the zero-limit path of CheckAndDeleteTelemetryFile to close the system CSV
            // writer and delete the file.
            CheckAndDeleteTelemetryFile(ref _TelemetrySystemCSV, _TelemetrySystemCSVFileName, 0);
        }

        internal static void WritePerformanceCSV(string line, bool trim = true)
        {
            lock (_Telemetry_PerformanceFile_Lock)
            {
                WriteLineTelemetry(ref _TelemetryPerformanceCSV, (UInt32)Settings.Settings.TelemetryPerformanceCSVFileSizeMB.Value, _TelemetryPerformanceCSVFileName, _TelemetryPerformanceCSVFileName_Temp, _Telemetry_PerformanceCSVHeader, line, false, trim);
            }
        }

        internal static void DeletePerformanceCSV()
        {
            CheckAndDeleteTelemetryFile(ref _TelemetryPerformanceCSV, _TelemetryPerformanceCSVFileName, 0);
        }

        /// <summary>
        /// If the live BootCounter text equals _BootCounterString, registers this plugin as
        /// NotificationClient unless that was already done. Otherwise it builds a new client,
        /// registers on it and requests server mode again. For example, a stored "5" against a live
        /// 6 rebuilds, while "6" against 6 only registers if needed.
        /// </summary>
        private void CheckAndResetECAPiForNotification()
        {
            _ExpressConnectMutex.WaitOne();
            if (_BootCounterString == _ExpressConnect.BootCounter.ToString())
            {
                WriteTelemetryLog("Network.CheckAndResetECAPiForNotification _BootCounterString = " + _BootCounterString + " == live " + _ExpressConnect.BootCounter.ToString() + ", AdvancedCommandsEnabled=" + ProxySettings.AdvancedCommandsEnabled());
                if (!NotificationClient_is_set)
                {
                    NotificationClient_is_set = true;
                    _ExpressConnect.UpdateArt = Art.Make(null);
                    _ExpressConnect.NotificationClient = this;
                }
            }
            else
            {
                WriteTelemetryLog("Network.CheckAndResetECAPiForNotification _BootCounterString = " + _BootCounterString + " != live " + _ExpressConnect.BootCounter.ToString() + ", AdvancedCommandsEnabled=" + ProxySettings.AdvancedCommandsEnabled() + " [re-initializing pipe api]");
                // The new client starts without a notification client, so the registration below
                // is done unconditionally.
                _ExpressConnect = ExpressConnectFactory.CreateExpressConnect(Art.Make(null), Art.Make(null), Art.Strobe);

                // mark this as done.
                NotificationClient_is_set = true;
                _ExpressConnect.UpdateArt = Art.Make(null);
                _ExpressConnect.NotificationClient = this;

                SetRalveZaInExpressConnectService();
            }
            _ExpressConnectMutex.ReleaseMutex();
        }

        protected override void OnActivate()
        {
            // Runs once here, before ExternalService exists, so notifications reach this plugin as
            // early as possible.
            CheckAndResetECAPiForNotification();

            _Logger.Info("OnActivate: Restored AP Switch Gain Info: Gain = " + _AP_Switch_Info_Score_GainPct + ", To = " + _AP_Switch_Info_New_NetworkName + ", From = " + _AP_Switch_Old_Info_NetworkName);

            if (_ExternalService == null)
            {
               // Created only on first activation and reused on later activations.
               _ExternalService = new ExternalService(_Logger);
            }

            if (_ExternalService == null)
            {
                string errS = "OnActivate: Failed to create ExternalService";
                _Logger.Error(errS);
                PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.NetworkCannotCreateExternalService, "Failed to create ExternalService");
                return;
            }

            _Logger.Info("OnActivate: _ExternalService.OnActivate() - AdvancedCommandsEnabled=" + ProxySettings.AdvancedCommandsEnabled());
            _ExternalService.OnActivate();

            // Runs the boot-counter check again after ExternalService.OnActivate, so a counter
            // that changed meanwhile still triggers a rebuild and re-registration.
            CheckAndResetECAPiForNotification();

            // Check for Express Connect Service
            if (!_ExternalService.GetSettingValue<bool>("ServiceAvailable"))
            {
                string errS = "OnActivate: ExpressConnect Network Services is not available";
                _Logger.Error(errS);
                _ExternalService.OnStop();
                PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.NetworkOptimizerServicesNotRunning, "ExpressConnect Network Optimizer Services not available");
                return;
            }

            _Logger.Info("OnActivate: calling HandleChangingTrafficPriority(" + Settings.Settings.CacheOfTrafficPriority.Value + ")");
            // Applies the cached priority order to ExternalService before the service checks. With
            // a null event argument, an invalid cached value is only logged.
            HandleChangingTrafficPriority(Settings.Settings.CacheOfTrafficPriority.Value, null);


            // Check for ecnsdriver
            ServiceController sc = new ServiceController(_ecnsdriver);
            // ServiceController.Status throws when no service of that name exists, which the catch
            // reports as "not found" rather than "not running".
            try
            {
                switch (sc.Status)
                {
                    case ServiceControllerStatus.Running:
                        _Logger.Info("OnActivate: found running driver: " + _ecnsdriver);
                        break;

                    default:
                        string errS = string.Format("OnActivate: Network Service Driver '{0}' not running - {1}", _ecnsdriver, sc.Status);
                        _Logger.Error(errS);
                        _ExternalService.OnStop();
                        PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.NetworkServiceDriverNotRunning, "Network Service Driver not running");
                        return;
                }
            }
            catch (Exception)
            {
                string errS = "OnActivate: Network Service Driver " + _ecnsdriver + " not found";
                _Logger.Error(errS);
                _ExternalService.OnStop();
                PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.NetworkServiceDriverNotFound, "Network Service Driver not found");
                return;
            }


            // Check for dynamic bandwidth manager service
            sc = new ServiceController(_dbwmsvc);
            try
            {
                switch (sc.Status)
                {
                    case ServiceControllerStatus.Running:
                        _Logger.Info("OnActivate: Dynamic bandwidth manager service, " + _dbwmsvc + ", is running");
                        break;

                    // StartPending is accepted as well as Running; any other state fails
                    // activation.
                    case ServiceControllerStatus.StartPending: // Observed after restarting exe (could be OK)
                        _Logger.Info("OnActivate: Dynamic bandwidth manager service, " + _dbwmsvc + ", is starting...");
                        break;

                    default:
                        string errS = string.Format("OnActivate: Dynamic bandwidth manager service, {0}, is not running - {1}", _dbwmsvc, sc.Status);
                        _Logger.Error(errS);
                        _ExternalService.OnStop();
                        PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.NetworkDynamicBWServiceNotRunning, "Dynamic bandwidth manager service is not running");
                        return;
                }
            }
            catch (Exception)
            {
                string errS = "OnActivate: Dynamic bandwidth manager service, " + _dbwmsvc + ", not found";
                _Logger.Error(errS);
                _ExternalService.OnStop();
                PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.NetworkDynamicBWServiceNotFound, "Dynamic bandwidth manager service not found");
                return;
            }


            string dir = "";
            string path = "";

            try
            {
                dir = AppDomain.CurrentDomain.BaseDirectory;
                path = Path.Combine(dir, @"Plugins\ExpressConnectApi.dll");

                // Only the file's version info is read. A missing ExpressConnectApi.dll makes
                // GetVersionInfo throw, and that is reported as NetworkCannotValidateServiceDB.
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(path);
                _Logger.Info(string.Format("OnActivate: Network Plugin version: {0}, ExpressConnectApi.dll version = {1}", typeof(Network).Assembly.GetName().Version, versionInfo.FileVersion));
            }
            catch (Exception e)
            {
                string errS = "OnActivate: Failed to validate Network Service Database from dir = " + dir + ", path = " + path + ", EXCEPTION " + e.Message;
                _Logger.Error(errS);
                _ExternalService.OnStop();
                PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.NetworkCannotValidateServiceDB, "Failed to validate Network Service Database");
                return;
            }


            try
            {
                // A failure to read the machine data from the analytics database also fails
                // activation, using the same DB-validation code.
                _MachineGUID = ExternalService._AnalyticsDataAcess.GetMachineData().GUID;
                _Logger.Info("OnActivate: Machine GUID (from DB) = " + _MachineGUID);
            }
            catch (Exception e)
            {
                string errS = "OnActivate: Failed read Machine GUID, EXCEPTION " + e.Message;
                _Logger.Error(errS);
                _ExternalService.OnStop();
                PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.NetworkCannotValidateServiceDB, "Failed to validate Network Service Database");
                return;
            }



            try
            {
                _Telemetry = CommandRouter.Get<ITelemetry>();
                // Runs the first telemetry poll with the first argument true, the only call in the
                // class that passes true there; the flush flag comes from ProxySettings.
                _ExternalService.PollSendECNS_Telemetry(true, ProxySettings.FlushToTorritixOnActivate());

                // Replays the connection event that arrived before ExternalService existed, then
                // clears it so it is sent only once.
                if (_Early_ConnectionStatus_connected != null)
                {
                    // EvtData1 = [Network SSID] [interface MAC] and EvtData4 = [Adapter Description] identify the device.
                    _ExternalService.SendTelemetryConnectionStatus_Connected(_Early_ConnectionStatus_connected.evtData1, _Early_ConnectionStatus_connected.evtData4);

                    _Early_ConnectionStatus_connected = null;
                }
            }
            catch (Exception e)
            {
                string errS = "OnActivate: Failed to send telemetry data " + e.Message;
                _Logger.Error(errS);
                _ExternalService.OnStop();
                PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.TelemetryFailure, "Failed to send telemetry data");
                return;
            }


            Scheduler.EventExpired += Scheduler_EventExpired;

            // Validate one-shot Timer still in Scheduler from a session prior boot up...
            if (Scheduler.GetEvents().FirstOrDefault(e => e.EventID == (Torritix.Obviria.Scheduler.EventID)ECNS_TIMER_EVENT_ID) == null)
            {
                if (_TelemetryTimerIntervalHours != 0)
                {
                    // Example: with the default of 24, the first telemetry timer fires 24 hours
                    // from now.
                    Scheduler.RegisterOneTimeEvent(ECNS_TIMER_EVENT_ID,
                                                        DateTime.Now.Add(TimeSpan.FromHours(_TelemetryTimerIntervalHours)));
                }
            }

            PluginSettings.ValueChanging += PluginSettings_ValueChanging;
            PluginSettings.ValueChanged += PluginSettings_ValueChanged;

            // Busy is the state after every dependency passes; the "State" setting later toggles
            // between Busy and Active.
            PluginStateInfo = PluginStateInfo.Busy;
        }

        /// <summary>
        /// Unhooks events first so no timer or settings callback runs during shutdown. It then runs
        /// a final telemetry poll, detaches from ExpressConnect with NOT_TERMINATED and closes the
        /// log, streams and system writers, each under its own lock.
        /// </summary>
        protected override void OnDeactivate()
        {
            _Logger.Info("OnDeactivate - [ENTRY] stopping timer");

            Scheduler.EventExpired -= Scheduler_EventExpired;
            PluginSettings.ValueChanging -= PluginSettings_ValueChanging;
            PluginSettings.ValueChanged -= PluginSettings_ValueChanged;

            if (_ExternalService != null)
            {
                // The first argument is false here, matching the comment carried in the call.
                _ExternalService.PollSendECNS_Telemetry(false /*can't be in ECNS context*/, false);
                _ExternalService.OnDeactivate();
            }

            _Telemetry = null;

            _ExpressConnect.UpdateArt = Art.Make(null);
            _ExpressConnect.NotificationClient = null;
            _ExpressConnect.Bye((int)ExpressConnectApi.ExpressConnect.STATE_WHEN_EC_DIED.NOT_TERMINATED);
            NotificationClient_is_set = false;

            // This makes sure file IO on the telemetry log files happens within bounds of Plugin.OnActivate()/OnDeactivate().
            try
            {
                lock (_Telemetry_LogFile_Lock)
                {
                    // With a zero limit the file is deleted and its writer is already nulled;
                    // otherwise the writer is flushed, closed and nulled so the next write reopens
                    // it.
                    if (CheckAndDeleteTelemetryFile(ref _TelemetryLog, _TelemetryLogFileName, (UInt32) Settings.Settings.TelemetryLogFileSizeMB.Value))
                    {
                    } else
                    {
                        _TelemetryLog.Flush();
                        _TelemetryLog.Close();
                        _TelemetryLog = null;
                    }
                }
            }
            catch (Exception e)
            {
                if (_Logger != null)
                {
                    _Logger.Error("OnDeactivate: Closing Telemetry Log file: EXCEPTION - " + e.Message);
                }
            }
            try
            {
                lock (_Telemetry_StreamsFile_Lock)
                {
                    if (CheckAndDeleteTelemetryFile(ref _TelemetryStreamCSV, _TelemetryStreamsCSVFileName, (UInt32)Settings.Settings.TelemetryStreamCSVFileSizeMB.Value))
                    {
                    }
                    else
                    {
                        _TelemetryStreamCSV.Flush();
                        _TelemetryStreamCSV.Close();
                        _TelemetryStreamCSV = null;
                    }
                }
            }
            catch (Exception e)
            {
                if (_Logger != null)
                {
                    _Logger.Error("OnDeactivate: Closing Telemetry Streams file: EXCEPTION - " + e.Message);
                }
            }

            try
            {
                lock (_Telemetry_SystemFile_Lock)
                {
                    if (CheckAndDeleteTelemetryFile(ref _TelemetrySystemCSV, _TelemetrySystemCSVFileName, (UInt32)Settings.Settings.TelemetrySystemCSVFileSizeMB.Value))
                    {
                    }
                    else
                    {
                        _TelemetrySystemCSV.Flush();
                        _TelemetrySystemCSV.Close();
                        _TelemetrySystemCSV = null;
                    }
                }
            }
            catch (Exception e)
            {
                if (_Logger != null)
                {
                    _Logger.Error("OnDeactivate: Closing Telemetry System file: EXCEPTION - " + e.Message);
                }
            }
        }

        /// <summary>
        /// Registers for notifications only when no earlier step has done it, then lets the base
        /// class finish starting.
        /// </summary>
        protected override void OnStart()
        {
            if (_ExternalService != null)
            {
                _ExternalService.OnStart();
            }

            if (!NotificationClient_is_set)
            {
                if (_Logger != null)
                {
                    _Logger.Error("OnStart - registering for EC Notifications");
                }
                NotificationClient_is_set = true;
                _ExpressConnect.UpdateArt = Art.Make(null);
                _ExpressConnect.NotificationClient = this;
            }
            else
            {
                if (_Logger != null)
                {
                    _Logger.Error("OnStart");
                }
            }

            base.OnStart();
        }

        /// <summary>
        /// Detaches notifications and calls Bye with TERMINATED_BY_OPTIMIZER, unlike the
        /// NOT_TERMINATED state OnDeactivate uses. The flag is cleared so a later OnStart registers
        /// again.
        /// </summary>
        protected override void OnStop()
        {
            if (_Logger != null)
            {
                _Logger.Info("OnStop - Entry");
            }

            _ExpressConnect.UpdateArt = Art.Make(null);
            _ExpressConnect.NotificationClient = null;
            _ExpressConnect.Bye((int)ExpressConnectApi.ExpressConnect.STATE_WHEN_EC_DIED.TERMINATED_BY_OPTIMIZER);
            NotificationClient_is_set = false;

            if (_ExternalService != null)
            {
                _ExternalService.OnStop();
            }

            base.OnStop();

            if (_Logger != null)
            {
                _Logger.Info("OnStop - Exit");
            }
        }

        /// <summary>
        /// The event is one-shot, so after handling it is registered again for now plus
        /// _TelemetryTimerIntervalHours. An interval of 0 lets the timer lapse after this firing.
        /// </summary>
        void Scheduler_EventExpired(object source, PluginSchedulerEventArgs e)
        {
            _Logger.Info($"Event {e.ScheduledEvent.EventID} triggered for {e.ScheduledFor}");

            if (e.ScheduledEvent.EventID == (Torritix.Obviria.Scheduler.EventID)ECNS_TIMER_EVENT_ID)
            {
                OnECTelemetryTimerEvent(source, e, this);

                // register for next telemetry timer event
                if (_TelemetryTimerIntervalHours != 0)
                {
                    Scheduler.RegisterOneTimeEvent(ECNS_TIMER_EVENT_ID,
                                                    DateTime.Now.Add(TimeSpan.FromHours(_TelemetryTimerIntervalHours)));
                }
            }
        }
        #region PluginAPI
        /// <summary>
        /// Exact, case-sensitive membership test against the three known category names.
        /// </summary>
        internal static bool IsInDefaultTorritixCategoryArray(string CategoryName)
        {
            foreach (string CName in _DefaultNetworkTrafficCategoriesByPriorityList)
            {
                if (CName == CategoryName )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Translates the plugin's category names into the names SetCategoryRule expects:
        /// Conference becomes RealTime, Streaming stays Streaming, and Cloud or any other text
        /// becomes Default.
        /// </summary>
        string BWCCategoryFromECCategory(string ECTrafficCategory)
        {
            switch (ECTrafficCategory)
            {
                case "Conference": return "RealTime";
                case "Streaming": return "Streaming";
                case "Cloud": default: return "Default";
            }
        }

        /// <summary>
        /// Parses a JSON array of strings, requires exactly three known names, then assigns
        /// priorities by position. For example, ["Streaming","Conference","Cloud"] sets Streaming
        /// to 2, RealTime to 3 and Default to 4. Duplicate names are not rejected here. Parse
        /// exceptions are only logged, and e.Cancel is set only for a wrong length, an unknown name
        /// or a null array, and only when e is non-null.
        /// </summary>
        void HandleChangingTrafficPriority(string jsonArrayOfString, ValueChangingEventArgs e)
        {
            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(string[]));
                // The JSON text is encoded as UTF-16 bytes; DataContractJsonSerializer detects
                // that encoding from the stream.
                MemoryStream stream2 = new MemoryStream(Encoding.Unicode.GetBytes(jsonArrayOfString));
                string[] arrayOfnames = (string[])serializer.ReadObject(stream2);
                if (arrayOfnames != null)
                {
                    if (arrayOfnames.Length == 3)
                    {
                        // Input sanity checks
                        bool badname = false;
                        // Validation stops at the first unknown name, and then no rule at all is
                        // applied.
                        foreach (string name in arrayOfnames)
                        {
                            if (!IsInDefaultTorritixCategoryArray(name))
                            {
                                badname = true;
                                if (e != null)
                                {
                                    e.Cancel = true;
                                }
                                if (_Logger != null)
                                {
                                    _Logger.Error("HandleChangingTrafficPriority: Error: unrecognized name: " + name);
                                }
                                break;
                            }
                        }

                        if (!badname)
                        {
                            int i = 0;
                            foreach (string name in arrayOfnames)
                            {
                                _ExternalService.SetCategoryRule(BWCCategoryFromECCategory(name), _DefaultNetworkTrafficCategoryPriorityAssignmentList[i]);
                                i++;
                                // Clamps the index to the last priority, so names beyond the
                                // list's length would reuse priority 4; with the required three
                                // names the clamp only takes effect after the final name.
                                if ( i >= _DefaultNetworkTrafficCategoryPriorityAssignmentList.Length)
                                {
                                    i =  _DefaultNetworkTrafficCategoryPriorityAssignmentList.Length - 1;
                                }
                            }
                            if (_Logger != null)
                            {
                                string str1 = _ExternalService.GetSettingValue<string>("CategoryListBWCJson");
                                _Logger.Info("HandleChangingTrafficPriority: set: " + jsonArrayOfString);
                                _Logger.Info("HandleChangingTrafficPriority: cat pri: " + str1);
                            }
                        }
                    }
                    else
                    {
                        if (e != null)
                        {
                            e.Cancel = true;
                        }
                        if (_Logger != null)
                        {
                            _Logger.Error(String.Format("{0}: Error: array length {1} != 3", "HandleChangingTrafficPriority", arrayOfnames.Length));
                        }
                    }
                }
                else
                {
                    if (e != null)
                    {
                        e.Cancel = true;
                    }
                    if (_Logger != null)
                    {
                        _Logger.Error("HandleChangingTrafficPriority: Error: arrayOfnames is null");
                    }
                }
            }
            catch (Exception x)
            {
                if (_Logger != null)
                {
                    _Logger.Error("HandleChangingTrafficPriority: EXCEPTION - " + x.Message);
                }
            }

            return;
        }

        /// <summary>
        /// Reacts after a setting has changed, dispatching on the last part of its name. Every
        /// path, including unknown names and parse failures, ends with Persist.PullAndSaveSettings.
        /// </summary>
        private void PluginSettings_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            _Logger.Info(String.Format("{0}: Value of the property \"{1}\" is changed to \"{2}\"", "PluginSettings_ValueChanged", e.Name, e.ValueTo));

            bool boolV;
            // A "Reset" value of true requests a reset; the switch below still runs for it.
            if (e.Name == "Reset" && bool.TryParse(e.ValueTo.ToString(), out boolV) && boolV)
            {
                PluginStateInfo = PluginStateInfo.ResetRequested;
            }

            //
            // Parts will mostly match names of the Settings object.
            //
            switch (e.Name.LastPart)
            {
                case "State":
                    {
                        // IMPORTANT: Plugin state is pulled once at plugin load time, so must update PluginStateInfo
                        // here whenever service state transitions.
                        if (!bool.TryParse(e.ValueTo.ToString(), out boolV)) break;
                        // true maps to Busy and false to Active, because the host reads the plugin
                        // state only at load time.
                        if (boolV)
                        {
                            _Logger.Info("PluginSettings_ValueChanged: PluginStateInfo = PluginStateInfo.Busy");
                            PluginStateInfo = PluginStateInfo.Busy;
                        }
                        else
                        {
                            _Logger.Info("PluginSettings_ValueChanged: PluginStateInfo = PluginStateInfo.Busy");

                            PluginStateInfo = PluginStateInfo.Active;
                        }
                    } break;
                case "TrafficPriority":
                    {
                        try
                        {
                            string jsonArrayOfString = e.ValueTo.ToString();

                            // A null event argument means an invalid value is logged but cannot be
                            // cancelled at this point.
                            HandleChangingTrafficPriority(jsonArrayOfString, null);
                            _Logger.Info(String.Format("{0}: SET {1}. CacheOfTrafficPriority={2}, EXTERNAL TrafficPriority={3}",
                                                        "PluginSettings_ValueChanged", e.Name, Settings.Settings.CacheOfTrafficPriority.Value, _ExternalService.GetSettingValue<string>("TrafficPriority")));
                        }
                        catch (Exception ex)
                        {
                            if (_Logger != null)
                            {
                                _Logger.Error("PluginSettings_ValueChanged:[" + e.Name + "]: EXCEPTION - " + ex.Message);
                            }
                        }
                    } break;

                case "TelemetryTimerIntervalHours":
                    {
                        UInt32 timeout;
                        // Values that are not a valid UInt32 are ignored without changing the
                        // timer.
                        if (!UInt32.TryParse(e.ValueTo.ToString(), out timeout)) break;

                        HandleChangeTelemetryTimerInterval(timeout);
                        break;
                    }

                case "TelemetryConnectionsCSVFileSizeMB":
                    {
                        UInt64 newval;
                        if (!UInt64.TryParse(e.ValueTo.ToString(), out newval)) break;

                        // The new size limit for the connections CSV is forwarded to
                        // ExpressConnect rather than applied to a local file.
                        _ExpressConnect.UpdateArt = Art.Make(null);
                        _ExpressConnect.TelemetryConnectionsCSVFileSizeMB = newval;
                        break;
                    }

                default:
                    {
                        _Logger.Error(String.Format("{0}: {1} to {2} -- do nothing", "PluginSettings_ValueChanged", e.Name, e.ValueTo));
                        break;
                    }
            }

            Persist.PullAndSaveSettings();

            return;
        }

        /// <summary>
        /// Only logs; no change is cancelled here, and traffic-priority validation happens in
        /// PluginSettings_ValueChanged.
        /// </summary>
        private void PluginSettings_ValueChanging(object sender, ValueChangingEventArgs e)
        {
            _Logger.Info(String.Format("{0}: Value of the property \"{1}\" is about to changed to \"{2}\"", "PluginSettings_ValueChanging", e.Name, e.ValueTo));

            switch (e.Name.LastPart)
            {
                case "TrafficPriority":
                    {
                        if (_Logger != null)
                        {
                            _Logger.Error(String.Format("{0}:[{1}]: IGNORE(break)", "PluginSettings_ValueChanging", e.Name));
                        }
                        // SEE: PluginSettings_ValueChanged
                        break;
                    }
                case "CacheOfTrafficPriority":
                    {
                        if (_Logger != null)
                        {
                            _Logger.Error(String.Format("{0}:[{1}]: IGNORE(break)", "PluginSettings_ValueChanging", e.Name));
                        }
                        // SEE: PluginSettings_ValueChanged
                        break;
                    }
            }
            return;
        }


        /// <summary>
        /// The list getters and setters below forward to ExternalService; the getters return null
        /// when it has not been created, and the setters do nothing.
        /// </summary>
        public List<ExpressConnectApi.Candidate> GetCandidatesList()
        {
            if (_ExternalService != null)
            {
                return _ExternalService.GetCandidatesList();
            }
            return null;
        }

        public List<ExpressConnectApi.Candidate> GetNonCandidatesList()
        {
            if (_ExternalService != null)
            {
                return _ExternalService.GetNonCandidatesList();
            }
            return null;
        }

        public List<ExpressConnectApi.DenylistEntry> GetDenyList()
        {
            if (_ExternalService != null)
            {
                return _ExternalService.GetDenyList();
            }

            return null;
        }

        public void SetDenylist(ref List<ExpressConnectApi.DenylistEntry> list)
        {
            if (_ExternalService != null)
            {
                _ExternalService.SetDenylist(ref list);
            }
        }

        public List<ExpressConnectApi.AllowlistEntry> GetAllowList()
        {
            if (_ExternalService != null)
            {
                return _ExternalService.GetAllowList();
            }

            return null;
        }

        public void SetAllowlist(ref List<ExpressConnectApi.AllowlistEntry> list)
        {
            if (_ExternalService != null)
            {
                _ExternalService.SetAllowlist(ref list);
            }
        }

        public List<string> GetNetworkSSIDPreferredList()
        {
            if (_ExternalService != null)
            {
                // Copies the result into a new list; an empty list is returned when
                // ExternalService is absent.
                return new List<string>(_ExternalService.GetNetworkSSIDPreferredList());
            }
            return new List<string>();
        }

        public bool SetNetworkSSIDPreferredList(List<string> preferredSSIDList)
        {
            // Because && short-circuits, ToArray runs only when ExternalService exists; otherwise
            // the result is false.
            return ((_ExternalService != null) && _ExternalService.SetNetworkSSIDPreferredList(preferredSSIDList.ToArray()));
        }

        public List<string> GetNetworkSSIDOutOfRangeList()
        {
            if (_ExternalService != null)
            {
                return new List<string>(_ExternalService.GetNetworkSSIDOutOfRangeList());
            }
            return new List<string>();
        }

        public List<string> GetNetworkSSIDWithinRangeList()
        {
            if (_ExternalService != null)
            {
                return new List<string>(_ExternalService.GetNetworkSSIDWithinRangeList());
            }
            return new List<string>();
        }

        /// <summary>
        /// Any unrecognized name maps to Cloud.
        /// </summary>
        TrafficType TrafficPriorityNameToEnumType(string name)
        {
            switch (name)
            {
                case "Conference": return TrafficType.Conference;
                case "Streaming": return TrafficType.Streaming;
                case "Cloud": default: return TrafficType.Cloud;
            }
        }

        TrafficType[] TrafficPriorityStringArrayToEnumArray(string[] stringarray)
        {
            // A null array, or one with fewer than three names, yields the default Conference,
            // Streaming, Cloud order; names after the third are ignored.
            if ((stringarray != null) && (stringarray.Length >= 3))
            {
                return new TrafficType[]
                {
                    TrafficPriorityNameToEnumType(stringarray[0]),
                    TrafficPriorityNameToEnumType(stringarray[1]),
                    TrafficPriorityNameToEnumType(stringarray[2])
                };
            }

            return new TrafficType[]
            {
                TrafficType.Conference, TrafficType.Streaming, TrafficType.Cloud
            };
        }

        public List<TrafficType> GetNetworkTrafficPriority()
        {
            return new List<TrafficType>(TrafficPriorityStringArrayToEnumArray(GetNetworkTrafficPriorityStringArray()));
        }

        /// <summary>
        /// Reads the cached priority JSON. Malformed JSON throws to the caller, and a JSON null
        /// yields the default order.
        /// </summary>
        public string[] GetNetworkTrafficPriorityStringArray()
        {
            string jsonArrayOfString =
                (string)Settings.Settings.CacheOfTrafficPriority.Value;

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(string[]));
            MemoryStream stream2 = new MemoryStream(Encoding.Unicode.GetBytes(jsonArrayOfString));
            string[] arrayOfnames = (string[])serializer.ReadObject(stream2);
            if (arrayOfnames != null)
            {
                return arrayOfnames;
            }

            return new string[]
            {
                "Conference", "Streaming", "Cloud"
            };
        }

        string TrafficPriorityEnumToNameType(TrafficType traffictype)
        {
            switch (traffictype)
            {
                case TrafficType.Conference: return "Conference";
                case TrafficType.Streaming: return "Streaming";
                case TrafficType.Cloud: default:return "Cloud";
            }
        }

        /// <summary>
        /// Converts up to three enum values back to names, preserving order; an empty input gives
        /// an empty array, and entries after the third are dropped.
        /// </summary>
        string[] StringArrayToTrafficPriorityArray(TrafficType[] trafficpriorityarray)
        {
            if (trafficpriorityarray.Length >= 3 )
            {
                return new string[]
                {
                    TrafficPriorityEnumToNameType(trafficpriorityarray[0]),
                    TrafficPriorityEnumToNameType(trafficpriorityarray[1]),
                    TrafficPriorityEnumToNameType(trafficpriorityarray[2]),
                };
            }

            if ( trafficpriorityarray.Length == 2 )
            {
                return new string[]
                {
                    TrafficPriorityEnumToNameType(trafficpriorityarray[0]),
                    TrafficPriorityEnumToNameType(trafficpriorityarray[1])
                };
            }

            if ( trafficpriorityarray.Length == 1)
            {
                return new string[]
                {
                    TrafficPriorityEnumToNameType(trafficpriorityarray[0])
                };
            }

            return new string[]
            {
            };
        }
        public void SetNetworkTrafficPriority(List<TrafficType> trafficTypeOrderedList)
        {
            // A list of four or more is cut to three names before validation, and one or two items
            // are passed on as they are.
            SetNetworkTrafficPriorityStringArray(StringArrayToTrafficPriorityArray(trafficTypeOrderedList.ToArray()));
        }

        /// <summary>
        /// Both the cached network state and ExternalService's OptimizeTraffic must be true, or a
        /// PluginSettingException is thrown. An empty array is a no-op and two names are rejected.
        /// A single name is promoted to first place. Otherwise every name must be known and
        /// distinct, so any array longer than three necessarily repeats a name and is rejected.
        /// </summary>
        public void SetNetworkTrafficPriorityStringArray(string[] TrafficPriorityList)
        {
            if (!Settings.Settings.CacheOfNetworkState.Value)
            {
                string errStr = "Cannot change network setting when Network State is false";
                if (_Logger != null)
                {
                    _Logger.Error(errStr);
                }
                throw new PluginSettingException(RalveZa.Contract.FailCode.NetworkSetOperationFailed, errStr);

            }

            if (!_ExternalService.GetSettingValue<bool>("OptimizeTraffic"))
            {
                string errStr = "Cannot change network setting when Network OptimizeTraffic is false";
                if (_Logger != null)
                {
                    _Logger.Error(errStr);
                }
                throw new PluginSettingException(RalveZa.Contract.FailCode.NetworkCannotChangeTrafficPriority, errStr);
            }

            if (TrafficPriorityList.Length == 0)
            {
                return; //empty set
            }

            if (TrafficPriorityList.Length == 2)
            {
                string errStr = "SetNetworkTrafficPriority: invalid input (must be array containing 1 or 3 of the prescribed names)";
                if (_Logger != null)
                {
                    _Logger.Error(errStr);
                }
                throw new PluginSettingException(RalveZa.Contract.FailCode.ValueOutOfRange, errStr);

            }

            // Allow only 1 change to priority spec array - distinct one-item from existing
            if ( TrafficPriorityList.Length == 1 )
            {
                if ( !IsInDefaultTorritixCategoryArray(TrafficPriorityList[0]))
                {
                    string errstr = "SetNetworkTrafficPriority: invalid category name: " + TrafficPriorityList[0];
                    if (_Logger != null)
                    {
                        _Logger.Error(errstr);
                    }
                    throw new PluginSettingException(RalveZa.Contract.FailCode.ValueOutOfRange, errstr);
                }

                // create complete name array for new (single) value - make it 1st element of array
                string jsonArrayOfString = "[\"" + TrafficPriorityList[0] + "\"";

                // Add the existing priority if it is not the same as the new value
                foreach (string CName in _DefaultNetworkTrafficCategoriesByPriorityList)
                {
                    if (CName != TrafficPriorityList[0])
                    {
                        jsonArrayOfString += ",\"" + CName + "\"";
                    }
                }
                //
                // With the jsonArrayOfString in complete order of priority, can continue as for an N-element array
                // Set the new value
                jsonArrayOfString += "]";
                // The cache is updated first, then applied to ExternalService, then persisted,
                // matching the N-name path below.
                NetworkPlugin.Settings.Settings.CacheOfTrafficPriority.Value = jsonArrayOfString;
                HandleChangingTrafficPriority(jsonArrayOfString, null);
                Persist.PullAndSaveSettings();
                return;
            }

            // Validation
            string jsonArrayOfString2 = "[";
            bool append = false;

            List<string> checkedCategoryNames = new List<string>();

            foreach(string ptype in TrafficPriorityList)
            {
                if ( !IsInDefaultTorritixCategoryArray(ptype))
                {
                    string errstr = "SetNetworkTrafficPriority: invalid category name: " + ptype;
                    if (_Logger != null)
                    {
                        _Logger.Error(errstr);
                    }
                    throw new PluginSettingException(RalveZa.Contract.FailCode.ValueOutOfRange, errstr);
                }

                if ( checkedCategoryNames.Contains(ptype) )
                {
                    string errstr = "SetNetworkTrafficPriority: invalid duplicate category name: " + ptype;
                    if (_Logger != null)
                    {
                        _Logger.Error(errstr);
                    }
                    throw new PluginSettingException(RalveZa.Contract.FailCode.ValueOutOfRange, errstr);
                }

                if (append)
                {
                    jsonArrayOfString2 = jsonArrayOfString2 + ",";
                }

                jsonArrayOfString2 =
                jsonArrayOfString2 +
                "\"" +
                ptype +
                "\"";

                checkedCategoryNames.Add(ptype);
                append = true;
            }

            jsonArrayOfString2 = jsonArrayOfString2 + "]";

            NetworkPlugin.Settings.Settings.CacheOfTrafficPriority.Value = jsonArrayOfString2;
            HandleChangingTrafficPriority(jsonArrayOfString2, null);
            Persist.PullAndSaveSettings();
        }

        public string GetNetworkWiFiDiags()
        {
            if (_ExternalService != null)
            {
                InspectWifiLinkResult inspectWifiLinkResult = null;
                bool inspectSuccess = false; // unused
                // The ref arguments receive DoDiag1's outputs, which are discarded; only the
                // returned text goes back to the caller.
                return _ExternalService.DoDiag1(ref inspectWifiLinkResult, ref inspectSuccess, true);
            }

            string errStr = "unable to perform test, External service is unavailable";

            if (_Logger != null)
            {
                _Logger.Error(errStr);
            }
            // Unlike the list getters, this call throws when ExternalService is absent.
            throw new PluginSettingException(RalveZa.Contract.FailCode.NetworkSetOperationFailed, errStr);
        }

        private bool InspectWifiLink(ref InspectWifiLinkResult result)
        {
            // False when ExternalService is absent; otherwise its result is returned.
            return (_ExternalService != null && _ExternalService.InspectWifiLink(ref result));
        }

        public APSwitchGainInfo GetAPSwitchGainInfo()
        {
            // Copies all three values under the lock, so the caller never sees a gain paired with
            // names from a different switch.
            lock (_Saved_AP_Switch_Info_Lock)
            {
                return new APSwitchGainInfo
                {
                    ToName = _AP_Switch_Info_New_NetworkName,
                    FromName = _AP_Switch_Old_Info_NetworkName,
                    GainPercentage = _AP_Switch_Info_Score_GainPct
                };
            }
        }

        private void HandleChangeTelemetryTimerInterval(UInt32 hours)
        {
            // A value equal to the current one, or UInt32.MaxValue, is ignored. 0 unregisters the
            // timer event; any other value registers a one-shot event at now plus that many hours.
            // For example, 12 schedules the next telemetry poll 12 hours ahead.
            if ((hours != _TelemetryTimerIntervalHours) && (hours < UInt32.MaxValue))
            {
                _TelemetryTimerIntervalHours = hours;

                // unregister an existing timer event as needed
                if (_TelemetryTimerIntervalHours == 0)
                {
                    Scheduler.UnregisterEvent(ECNS_TIMER_EVENT_ID);
                    _Logger.Info(String.Format("HandleChangeTelemetryTimerInterval: SET _TelemetryTimerIntervalHours to {0} [Timer is stopped]", _TelemetryTimerIntervalHours));
                }
                else
                {
                    Scheduler.RegisterOneTimeEvent(ECNS_TIMER_EVENT_ID,
                                                        DateTime.Now.Add(TimeSpan.FromHours(_TelemetryTimerIntervalHours)));
                    _Logger.Info(String.Format("HandleChangeTelemetryTimerInterval: SET _TelemetryTimerIntervalHours to {0}", _TelemetryTimerIntervalHours));
                }
            }
            else
            {
                _Logger.Info(String.Format("HandleChangeTelemetryTimerInterval: IGNORE value {0}, _TelemetryTimerIntervalHours still {1}", hours, _TelemetryTimerIntervalHours));
            }
        }

        public void SetTelemetryTimerIntervalHours(UInt32 hours)
        {
            // The setting is persisted first and then applied to the scheduler.
            NetworkPlugin.Settings.Settings.TelemetryTimerIntervalHours.Value = hours;
            Persist.PullAndSaveSettings();

            HandleChangeTelemetryTimerInterval(hours);
        }

        public void SetTelemetrySendAPConnectionEvents(bool value)
        {
            NetworkPlugin.Settings.Settings.TelemetrySendAPConnectionEvents.Value = value;
            Persist.PullAndSaveSettings();
        }

        public void SetTelemetrySendAutoSwitchEvents(bool value)
        {
            NetworkPlugin.Settings.Settings.TelemetrySendAutoSwitchEvents.Value = value;
            Persist.PullAndSaveSettings();
        }

        public void SetTelemetrySendPerformanceDataEvents(bool value)
        {
            NetworkPlugin.Settings.Settings.TelemetrySendPerformanceDataEvents.Value = value;
            Persist.PullAndSaveSettings();
        }

        public void SetAllTelemetrySendEnables(bool value)
        {
            // Sets all three telemetry send flags to one value and persists once.
            NetworkPlugin.Settings.Settings.TelemetrySendAPConnectionEvents.Value = value;
            NetworkPlugin.Settings.Settings.TelemetrySendAutoSwitchEvents.Value = value;
            NetworkPlugin.Settings.Settings.TelemetrySendPerformanceDataEvents.Value = value;
            Persist.PullAndSaveSettings();
        }
        #endregion PluginAPI

        #region Toast
        /// <summary>
        /// Builds a demonstration toast with a text box, two drop-downs, two buttons and a
        /// context-menu item. The text values are resource-style keys rather than display text.
        /// Returns false for an empty friendly name and otherwise reports whether the toast service
        /// returned Success.
        /// </summary>
        public bool HelloToast(string friendlyName)
        {
            if (string.IsNullOrEmpty(friendlyName))
            {
                return false;
            }

            // String values below should be loaded from the Localization data
            string toast_title = "ExpressConnect_Toast_Title";
            string toast_description = "ExpressConnect_Toast_Description";

            // Generic Toast with TextBox + Dropdown.

            string dropdown_title = "ExpressConnect_Dropdown_Title";
            string dropdown_item1 = "ExpressConnect_Dropdown_Item_1";
            string dropdown_item2 = "ExpressConnect_Dropdown_Item_2";

            string dropdown_title2 = "ExpressConnect_Dropdown_Title_2";
            string dropdown_item2_1 = "ExpressConnect_Dropdown_Item_2_1";
            string dropdown_item2_2 = "ExpressConnect_Dropdown_Item_2_2";

            GenericToastTemplate generictoast =
                new GenericToastTemplate(
                    Guid.NewGuid(),
                    friendlyName,
                    "INetwork",
                    toast_title,
                    toast_description,
                    false);

            string textbox_title = "ExpressConnect_TextBox_Title";
            string textbox_placeholder = "ExpressConnect_TextBox_Placeholder";
            generictoast.AddTextBox(textbox_title, ExpressConnectToastInputKey.HelloTextBoxKey.ToString(), textbox_placeholder, null);

            // The third constructor argument names HelloDropdownItem2, one of the two items added
            // below, as the drop-down's initial selection.
            ToastDropdownModel dropdown =
                new ToastDropdownModel(
                        ExpressConnectToastInputKey.HelloTextDropdownKey.ToString(),
                        dropdown_title,
                        ExpressConnectToastDropdownItemKey.HelloDropdownItem2.ToString()
                );

            ToastDropdownItemModel i1 =
                new ToastDropdownItemModel()
                {
                    ItemId = ExpressConnectToastDropdownItemKey.HelloDropdownItem1.ToString(),
                    Text = dropdown_item1
                };
            ToastDropdownItemModel i2 =
                new ToastDropdownItemModel()
                {
                    ItemId = ExpressConnectToastDropdownItemKey.HelloDropdownItem2.ToString(),
                    Text = dropdown_item2
                };

            dropdown.DropdownItems.Add(i1);
            dropdown.DropdownItems.Add(i2);
            generictoast.AddDropdown(dropdown);

            ToastDropdownModel dropdown2 =
                new ToastDropdownModel(
                        ExpressConnectToastInputKey.HelloTextDropdown2Key.ToString(),
                        dropdown_title2,
                        ExpressConnectToastDropdownItemKey.HelloDropdownItem2Hyphen1.ToString()
                );


            ToastDropdownItemModel i2_1 =
                new ToastDropdownItemModel()
                {
                    ItemId = ExpressConnectToastDropdownItemKey.HelloDropdownItem2Hyphen1.ToString(),
                    Text = dropdown_item2_1
                };
            ToastDropdownItemModel i2_2 =
                new ToastDropdownItemModel()
                {
                    ItemId = ExpressConnectToastDropdownItemKey.HelloDropdownItem2Hyphen2.ToString(),
                    Text = dropdown_item2_2
                };


            dropdown2.DropdownItems.Add(i2_1);
            dropdown2.DropdownItems.Add(i2_2);
            generictoast.AddDropdown(dropdown2);

            string button1 = "Ok"; // globalization not enabled yet
            generictoast.AddButton(button1, ExpressConnectToastAction.HelloOk.ToString(), ToastButtonType.Positive);

            string button2 = "Cancel"; // globalization not enabled yet
            generictoast.AddButton(button2, ExpressConnectToastAction.HelloCancel.ToString(), ToastButtonType.Positive);

            string contextmenuitem = "ExpressConnect_Context_Menu_Item";
            generictoast.AddContextMenuItem(contextmenuitem, ExpressConnectToastAction.HelloContextMenu1.ToString());

            return
            CommandRouter.Get<IToast>().Add(generictoast.ToToast()) == ToastAddRemoveResult.Success;
        }

        /*This is similar to the HelloToast*/
        public bool SendBetterNetworkSsidToast(string ssid)
        {
            // Uses the fixed APSuggestionToastFriendlyName so the toast can later be removed by
            // name. The SSID appears both directly in the description and as the {%ssid%} wording
            // token.
            _Logger.Info("START SendBetterNetworkSsidToast()");
            var description = "'" + ssid + "' appears to be a better network connection. Set up your network settings.";
            var tt = new TwoButtonToastTemplate(
                    Guid.NewGuid(),
                    APSuggestionToastFriendlyName,
                    "INetwork",
                    String.Empty,
                    description,
                    ExpressConnectToastAction.LaunchNetworkSettingPage.ToString(), "Configure",
                    ExpressConnectToastAction.CancelSuggested.ToString(), "Cancel"
                  );
            tt.WordingTokenDictionary.Add("{%ssid%}", ssid);

            var result = CommandRouter.Get<IToast>().Add(tt.ToToast());
            bool r = result == ToastAddRemoveResult.Success;
            _Logger.Info(string.Format("SendBetterNetworkSsidToast({0}) - toast.Add() ==>{1}, returning {2}", ssid, result.ToString(), r));

            return r;
        }

        public bool SuggestAccessPointToast(string friendlyName, string toast_title, string toast_description)
        {
            // An empty friendly name returns false before any toast is built.
            if (string.IsNullOrEmpty(friendlyName))
            {
                return false;
            }

            _Logger.Info("START SuggestAccessPointToast()");

            // String values below should be loaded from the Localization data
            string toast_type = "Suggest_AP"; // globalization not enabled yet
            string toast_message = "Recommend_better_AP_for_connection"; // globalization not enabled yet

            GenericToastTemplate generictoast =
                new GenericToastTemplate(
                    Guid.NewGuid(),
                    friendlyName,
                    "INetwork",
                    toast_type,
                    toast_message,
                    false);

            string textbox_title = toast_title;
            string textbox_placeholder = toast_description;
            // The caller's title and description populate the text box rather than the toast
            // header.
            generictoast.AddTextBox(textbox_title, ExpressConnectToastInputKey.HelloTextBoxKey.ToString(), textbox_placeholder, null);

            string accept = "Configure"; // globalization not enabled yet
            generictoast.AddButton(accept, ExpressConnectToastAction.LaunchNetworkSettingPage.ToString(), ToastButtonType.Positive);

            string decline = "Cancel"; // globalization not enabled yet
            generictoast.AddButton(decline, ExpressConnectToastAction.CancelSuggested.ToString(), ToastButtonType.Positive);

            string contextmenuitem = "AP Suggestion";
            generictoast.AddContextMenuItem(contextmenuitem, ExpressConnectToastAction.APSuggestionContextMenu1.ToString());

            var result = CommandRouter.Get<IToast>().Add(generictoast.ToToast());
            bool r = result == ToastAddRemoveResult.Success;
            _Logger.Info(string.Format("DONE SuggestAccessPointToast() - [addresult={0}] return result={1}", result.ToString(), r));

            return r;
        }

        public bool RemoveToastFromActionCenterByFriendlyName(string friendlyName)
        {
            // Returns false for an empty name and otherwise reports whether the toast service
            // returned Success.
            if (string.IsNullOrEmpty(friendlyName))
            {
                return false;
            }
            // If Action Center message is not available, returns false
            var result =
                CommandRouter.Get<IToast>().RemoveToastFromActionCenterByFriendlyName(friendlyName) == ToastAddRemoveResult.Success;

            return result;
        }

        public bool SendRebootToast()
        {
            // The two reboot toasts differ only in the interface name passed to the template.
            var tt = new RebootRequiredTemplate(Guid.NewGuid(), "INetwork");
            return CommandRouter.Get<IToast>().Add(tt.ToToast()) == ToastAddRemoveResult.Success;
        }

        public bool SendAppPerformanceRebootToast()
        {
            var tt = new RebootRequiredTemplate(Guid.NewGuid(), "IAppPerformance");
            return CommandRouter.Get<IToast>().Add(tt.ToToast()) == ToastAddRemoveResult.Success;
        }

        public bool SendSuppressionToast(string friendlyName)
        {
            // The two null template arguments are passed to the template unchanged.
            var tt = new SuppressionToastTemplate(Guid.NewGuid(), friendlyName, "INetwork", null, null);
            return CommandRouter.Get<IToast>().Add(tt.ToToast()) == ToastAddRemoveResult.Success;
        }
        #endregion Toast

        public IReadOnlyList<SettingsItem> GetCompleteItemList()
        {
            return CommandRouter.Get<ISettings>().GetItemList();
        }

        #region Performance@Torritix Data Feed && source test code

        /// <summary>
        /// Writes sample Performance@Torritix data feed entries.
        /// </summary>
        /// <returns></returns>
        public bool AddExpressConnectPerformanceFeed()
        {
            // test feedlogging
            _Logger.ActivityNormal
                (Torritix.Enterprise.Client.Framework.Extension.PerformanceFeedStatus.OK,
                "CATEGORY1_ID_IN_UI_RESOURCE_STRING_TABLE",
                "CATEGORY1",
                "MESSAGE1_ID_IN_UI_RESOURCE_STRING_TABLE",
                "A sample message contains a number: {NUMBER} and a string: {TO_BE_REPLACED} to be replaced.",
                new Torritix.Obviria.Logger.LogPropertyDictionary
                {
                    { "NUMBER", 100 },
                    { "TO_BE_REPLACED", "Show in GUI" },
                });

            // A diagnostic activity that, per its own message, is not shown in the performance
            // feed.
            _Logger.ActivityDiagnostic(Torritix.Enterprise.Client.Framework.Extension.PerformanceFeedStatus.OK, "CategoryId2", "CATEGORY2", "MessageId2", "A sample diagnostic message that isn't showed in performance feed.");

            return true;
        }
        #endregion

        public int SecuredMethod(string argument)
        {
            ExternalRequestContext context;
            if (RequestContext.IsExternal(out context))
            {
                var permission = context.PermissionLevel;
            }

            // Requires administrator permission before doing any work; the result is the argument
            // length, or 0 for null.
            ClientPermission.Demand(ClientPermissionLevel.Administrator);

            return argument?.Length ?? 0;
        }
        protected override void OnUserAction(ActionInfo actionInfo)
        {
            ExpressConnectToastAction taToastAction;

            // Action strings that do not parse as ExpressConnectToastAction are logged and the
            // whole callback is dropped, including its user input.
            if (!Enum.TryParse(actionInfo.Action, out taToastAction))
            {
                _Logger.Error("OnUserAction: Invalid action");
                return;
            }

            switch (taToastAction)
            {
                case ExpressConnectToastAction.LaunchNetworkSettingPage:
                    APSuggestCancelCount = 0;
                    _Logger.Info("OnUserAction: User Click Configure");
                    break;
                case ExpressConnectToastAction.ConnectSuggested: // For Toast Action Items
                    APSuggestCancelCount = 0;
                    _Logger.Info("OnUserAction: User Click ConnectSuggested");
                    _ExpressConnect.UpdateArt = Art.Make(null);
                    // Accepts the suggestion on the first entry of the client's APS list.
                    _ExpressConnect.APS[0].AcceptAPSuggestion = true;
                    break;
                case ExpressConnectToastAction.CancelSuggested: // For Toast Action Items
                    APSuggestCancelCount += 1;
                    RemoveToastFromActionCenterByFriendlyName(APSuggestionToastFriendlyName);
                    // After two Cancel clicks, EnableToasting becomes false, and
                    // OnExpressConnectNotification stops posting or removing suggestion toasts.
                    if (APSuggestCancelCount >= 2)
                    {
                        Settings.Settings.EnableToasting.Value = false;
                    }
                    _Logger.Info("OnUserAction: User Click CancelSuggested");
                    break;
                case ExpressConnectToastAction.APSuggestionContextMenu1:
                    _Logger.Info("OnUserAction: User Click APSuggestionContextMenu1");
                    break;

                case ExpressConnectToastAction.HelloOk: // For Generic Test Toast
                    _Logger.Info("OnUserAction: User Click OK");
                    break;
                case ExpressConnectToastAction.HelloCancel: // For Generic Test Toast
                    _Logger.Info("OnUserAction: User Click Cancel");
                    break;
                case ExpressConnectToastAction.HelloContextMenu1: // For Generic Test Toast
                    _Logger.Info("OnUserAction: User Click HelloContextMenu1");
                    break;
            }

            // Each user input key is parsed as an input key; for every key except the text box,
            // the value is then parsed as a drop-down item key.
            foreach (var o in actionInfo.UserInput)
            {
                ExpressConnectToastInputKey t;
                if (!Enum.TryParse(o.Key, out t))
                {
                    _Logger.Error("OnUserAction: Invalid User Input Key " + o.Key);
                }
                else if (!Enum.IsDefined(typeof(ExpressConnectToastInputKey), t))
                {
                    _Logger.Error("OnUserAction: Invalid User Input Key " + o.Key);
                }
                else
                {
                    switch (t)
                    {
                        case ExpressConnectToastInputKey.HelloTextBoxKey:
                            {
                                _Logger.Info("OnUserAction: User types " + o.Value + " in TextBox");
                                // continue skips the drop-down value parsing below, since a text
                                // box value is free text.
                                continue;
                            }
                        case ExpressConnectToastInputKey.HelloTextDropdownKey:
                            {
                                _Logger.Info("OnUserAction: SelectionBox 1");
                                break; // for dropdown input
                            }

                        default:
                            {
                                _Logger.Info("OnUserAction: SelectionBox 2");
                                break;
                            }
                    }

                    ExpressConnectToastDropdownItemKey ph;
                    if (!Enum.TryParse(o.Value, out ph))
                    {
                        _Logger.Error("OnUserAction: Invalid User dropdown value " + o.Value);
                    }
                    else if (!Enum.IsDefined(typeof(ExpressConnectToastDropdownItemKey), ph))
                    {
                        _Logger.Error("OnUserAction: Invalid User dropdown value " + o.Value);
                    }
                    else
                    {
                        switch (ph)
                        {
                            case ExpressConnectToastDropdownItemKey.HelloDropdownItem1:
                                {
                                    _Logger.Info("OnUserAction: User selects item 1 in SelectionBox 1");
                                    break;
                                }
                            case ExpressConnectToastDropdownItemKey.HelloDropdownItem2:
                                {
                                    _Logger.Info("OnUserAction: User selects item 2 in SelectionBox 1");
                                    break;
                                }
                            case ExpressConnectToastDropdownItemKey.HelloDropdownItem2Hyphen1:
                                {
                                    _Logger.Info("OnUserAction: User selects item 1 in SelectionBox 1");
                                    break;
                                }
                            default:
                                {
                                    _Logger.Info("OnUserAction: User selects item 2 in SelectionBox 2");
                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get instance from external process and catch up with connection state.
        /// </summary>
        /// <returns></returns>
        IExternalService GetExternalInstance([CallerMemberName] string callerMemberName = null)
        {
            // Returns the existing ExternalService; otherwise it throws PluginInvocationException
            // naming the INetwork member that CallerMemberName captured.
            if (_ExternalService != null)
            {
                return _ExternalService;
            }

            var message = $"Unable to call {nameof(INetwork)}.{callerMemberName} because a channel to the update service module was not initialized";
            _Logger.Error(message);
            throw new PluginInvocationException(message);
        }

        public void SetRalveZaInExpressConnectService()
        {
            try
            {
                // Sets server mode only when the mode reads 0, leaving any other mode untouched.
                // Any exception, such as an unavailable service, is logged as a warning. Called
                // from the constructor, after a client rebuild and at the start of every
                // notification.
                if (_ExpressConnect.RalveZaMode == 0)
                {
                    _ExpressConnect.UpdateArt = Art.Make(null);
                    _ExpressConnect.RalveZaMode = (uint)ExpressConnectApi.ExpressConnect.DO_MODE.MODE_SERVER;
                }
            }
            catch (Exception)
            {
                _Logger.Warn("ExpressConnect Service is not available.");
            }
        }

        #region Telemetry

        internal string GetFull_802_11_HardwareClassName(string shortname)
        {
            // "11" maps to "802.11"; any other suffix is appended, so "ac" gives "802.11ac".
            if (shortname == "11")
            {
                return "802.11";
            }
            return "802.11" + shortname;
        }

        /// <summary>
        /// Static, so it receives the plugin instance explicitly to reach its ExternalService. The
        /// second argument true is the flag OnActivate takes from
        /// ProxySettings.FlushToTorritixOnActivate.
        /// </summary>
        static void OnECTelemetryTimerEvent(object source, PluginSchedulerEventArgs e, Network myThis)
        {
            if (myThis._ExternalService != null)
            {
                _Logger.Info(String.Format("OnECTelemetryTimerEvent: {0} {1} - calling PollSendECNS_Telemetry()", e.ScheduledEvent.LastTriggeredTime, myThis));

                myThis._ExternalService.PollSendECNS_Telemetry(false /*can't be in ECNS context*/, true);
            }
            else
            {
                _Logger.Warn(String.Format("OnECTelemetryTimerEvent: {0} {1} - _ExternalService is null!", e.ScheduledEvent.LastTriggeredTime, myThis));
            }
        }

        /// <summary>
        /// Splits the comma-packed event fields at their first comma: evtData1 into adapter GUID
        /// and description, evtData2 into BSSID and SSID, and evtData5 into adapter and AP class.
        /// For example, evtData5 "n,ac" gives AdapterClass "n" and APClass "ac". Without a comma,
        /// both parts receive the whole string. The list is cleared and refilled with nine pairs,
        /// and the save callback runs only when SaveEvent is true.
        /// </summary>
        private void BuildTelemtryKVP_HardwareUpgrade(ExpressConnectEvent ECEvent, ref List<KeyValuePair<string, string>> keyValuePairs, bool SaveEvent, System.Func<ExpressConnectEvent, string, string, string, string, string, string, int> SaveEvent_method)
        {
            keyValuePairs.Clear();

            string timestampStr = ECEvent.evtTimestamp;
            string AdapterGuid = ECEvent.evtData1;
            string AdapterDescription = ECEvent.evtData1;

            int i = ECEvent.evtData1.IndexOf(",");
            if (i >= 0)
            {
                AdapterGuid = ECEvent.evtData1.Substring(0, i);
                // Everything after the first comma is kept, so a description that itself contains
                // commas stays whole.
                AdapterDescription = ECEvent.evtData1.Substring(i + 1);
            }

            string AP_ssid = ECEvent.evtData2;
            string AP_bssid = ECEvent.evtData2;
            int j = ECEvent.evtData2.IndexOf(",");
            if (j >= 0)
            {
                AP_bssid = ECEvent.evtData2.Substring(0, j);
                AP_ssid = ECEvent.evtData2.Substring(j + 1);
            }

            string AP_Score = ECEvent.evtData3;
            string link_speed = ECEvent.evtData4;
            string AdapterClass = ECEvent.evtData5;
            string APClass = ECEvent.evtData5;
            int k = ECEvent.evtData5.IndexOf(",");
            if (k >= 0)
            {
                AdapterClass = ECEvent.evtData5.Substring(0, k);
                APClass = ECEvent.evtData5.Substring(k + 1);
            }

            keyValuePairs.Add(new KeyValuePair<string, string>("GUID", _MachineGUID));
            keyValuePairs.Add(new KeyValuePair<string, string>("Adapter-Desc", AdapterDescription));
            keyValuePairs.Add(new KeyValuePair<string, string>("Adapter-Guid", AdapterGuid));
            keyValuePairs.Add(new KeyValuePair<string, string>("Adapter-Class", AdapterClass));
            keyValuePairs.Add(new KeyValuePair<string, string>("AP-Class", APClass));
            keyValuePairs.Add(new KeyValuePair<string, string>("AP-Ssid", AP_ssid));
            keyValuePairs.Add(new KeyValuePair<string, string>("AP-Bssid", AP_bssid));
            keyValuePairs.Add(new KeyValuePair<string, string>("AP-Score", AP_Score));
            keyValuePairs.Add(new KeyValuePair<string, string>("Link-Speed-tx-rx-mbps", link_speed));

            if (SaveEvent)
            {
                SaveEvent_method(ECEvent, AP_Score, AP_ssid, APClass, AdapterClass, AdapterDescription, link_speed);
            }
        }

        private void Save_Hardware_Upgrade_Event(SavedExpressConnectEvent saveE)
        {
            try
            {
                // The inner catch logs failures of the Add; the outer catch covers failures around
                // taking the lock.
                lock (_Saved_EC_Hardware_Upgrade_Lock)
                {
                    try
                    {
                        _Saved_EC_Hardware_Upgrade.Add(saveE);
                    }
                    catch (Exception eE)
                    {
                        _Logger.Error("Save_Hardware_Upgrade_Event: Inner - Exception " + eE.Message);
                    }
                }
            }
            catch (Exception e)
            {
                _Logger.Error("Save_Hardware_Upgrade_Event: Exception " + e.Message);
            }
        }

        private int SaveEvent_UpgradeAdapter(ExpressConnectEvent ECEvent, string AP_Score, string AP_ssid, string APClass, string AdapterClass, string AdapterDescription, string link_speed)
        {
            SavedExpressConnectEvent saveE = new SavedExpressConnectEvent(ECEvent);
            // The sentence expands both class codes through GetFull_802_11_HardwareClassName.
            // Unlike the AP upgrade path, this one does not write the description to the telemetry
            // log.
            saveE.Description = "Upgrade Adapter hardware class from " + GetFull_802_11_HardwareClassName(AdapterClass) + " (" + AdapterDescription + ")[linkspeed(tx,rx kbps) = " + link_speed + "] to match AP (" + AP_ssid + ", Score = " + AP_Score + ") hardware class, along with associated Security Standards" + GetFull_802_11_HardwareClassName(APClass);
            saveE.AP_ssid = AP_ssid;
            saveE.APClass = APClass;
            saveE.AdapterClass = AdapterClass;
            saveE.AdapterDescription = AdapterDescription;

            Save_Hardware_Upgrade_Event(saveE);

            return 0;
        }

        private int SaveEvent_UpgradeAP(ExpressConnectEvent ECEvent, string AP_Score, string AP_ssid, string APClass, string AdapterClass, string AdapterDescription, string link_speed)
        {
            SavedExpressConnectEvent saveE = new SavedExpressConnectEvent(ECEvent);
            saveE.Description = "Upgrade AP (" + AP_ssid + ", Score = " + AP_Score + ") hardware class from " + GetFull_802_11_HardwareClassName(APClass) + " to match Adapter's " + GetFull_802_11_HardwareClassName(AdapterClass) + " (" + AdapterDescription + ")[linkspeed(tx,rx kbps) = " + link_speed + "], along with associated Security Standards";
            saveE.AP_ssid = AP_ssid;
            saveE.APClass = APClass;
            saveE.AdapterClass = AdapterClass;
            saveE.AdapterDescription = AdapterDescription;

            Save_Hardware_Upgrade_Event(saveE);

            // AP upgrade advice is also written to the telemetry text log.
            WriteTelemetryLog(saveE.Description);

            return 0;
        }

        /// <summary>
        /// Both arrays need at least six items, with item 0 in the form "Score N". A negative old
        /// score sets noOldScoreGiven and returns false. Otherwise the gain is computed only when
        /// the new score is higher (else 0), true is returned, and for autoswitches the result is
        /// saved along with the item-5 names. A non-numeric score throws inside the try and returns
        /// false.
        /// </summary>
        internal static bool ComputeAPSwitchPercentGainAndSave(bool isAutoSwitch, string[] NewCSVItems, string[] OldCSVItems, ref bool noOldScoreGiven, ref int PercentGain)
        {
            bool r = false;
            PercentGain = 0;
            try
            {
                if ((NewCSVItems.Length >= 6) && (OldCSVItems.Length >= 6))
                {
                    if ((NewCSVItems[0].StartsWith("Score ")) && (OldCSVItems[0].StartsWith("Score ")))
                    {
                        // Substring(6) removes "Score ", so "Score 80" parses to 80.
                        int NewScore = int.Parse(NewCSVItems[0].Substring(6)); //skip the phrase "Score "
                        int OldScore = int.Parse(OldCSVItems[0].Substring(6));
                        if (OldScore < 0)
                        {
                            noOldScoreGiven = true;

                            // leave PercentGain to initialization value (0) when old AP info is unknown
                        }
                        else
                        {
                            if (NewScore > OldScore)
                            {
                                // Example: new 80 and old 64 give (16 / 64) × 100 = 25; the cast
                                // to int truncates, so 81 against 64 gives 26 rather than 26.56.
                                PercentGain = (int)(((double)(NewScore - OldScore) / (double)OldScore) * 100);
                                                            
                            }
                            r = true;
                            if (isAutoSwitch)
                            {
                                // save this for UI query
                                SaveAPSwitchInfo(PercentGain, NewCSVItems[5].Trim(), OldCSVItems[5].Trim());
                            }                                
                        }
                    }
                    else
                    {
                        if (_Logger != null)
                        {
                            _Logger.Error("ComputeAPSwitchPercentGainAndSave: Bad Score strings: new '" + NewCSVItems[0] + "', old '" + OldCSVItems[0] + "'");
                        }
                    }
                }
            }
            catch (Exception eF)
            {
                if (_Logger != null)
                {
                    _Logger.Error("ComputeAPSwitchPercentGainAndSave: Score Exception " + eF.Message);
                }
            }
            return r;
        }

        /// <summary>
        /// Updates the in-memory copy and the settings cache together under the lock, then
        /// persists, so the constructor can restore the values in a later session.
        /// </summary>
        internal static void SaveAPSwitchInfo(int gainPct, string newname, string oldname)
        {
            try
            {
                lock (_Saved_AP_Switch_Info_Lock)
                {
                    _AP_Switch_Info_Score_GainPct = gainPct;
                    _AP_Switch_Info_New_NetworkName = newname;
                    _AP_Switch_Old_Info_NetworkName = oldname;
                    NetworkPlugin.Settings.Settings.CacheOfGetAPSwitchGainInfoGain.Value = gainPct;
                    NetworkPlugin.Settings.Settings.CacheOfGetAPSwitchGainInfoTo.Value = newname;
                    NetworkPlugin.Settings.Settings.CacheOfGetAPSwitchGainInfoFrom.Value = oldname;
                    Persist.PullAndSaveSettings();
                }
            }
            catch (Exception e)
            {
                _Logger.Error("Save_Hardware_Upgrade_Event: Exception " + e.Message);
            }
        }

        /// <summary>
        /// Every notification first asks again for server mode. Only events in the "ExpressConnect"
        /// namespace are handled; each branch logs through _Logger and the telemetry text log
        /// before acting.
        /// </summary>
        public void OnExpressConnectNotification(ExpressConnectEvent ECEvent)
        {
            SetRalveZaInExpressConnectService();

            if (ECEvent.evtNamespace == "ExpressConnect")
            {
                switch (ECEvent.evtCategory)
                {
                    case "IPC_Connected":
                        if (ECEvent.evtType == "Pipe")
                        {
                            if (ECEvent.evtState)
                            {
                                _Logger.Info("OnExpressConnectNotification: NOTIFICATION PIPE CONNECTED - boot " + ECEvent.evtData1);
                                WriteTelemetryLog("Notification Pipe connected - boot " + ECEvent.evtData1);

                                // ONLY way to detect new Pipe is valid
                                _BootCounterString = ECEvent.evtData1;
                            }
                            else
                            {
                                _Logger.Info("OnExpressConnectNotification: NOTIFICATION PIPE DISCONNECTED - boot " + ECEvent.evtData1);
                                WriteTelemetryLog("Notification Pipe disconnected - boot " + ECEvent.evtData1);
                            }
                        }
                        break;
                    case "SetDLBW":
                        if (ECEvent.evtState)
                        {
                            _Logger.Info("OnExpressConnectNotification: Set DLBW: reason = " + ECEvent.evtType + ", G=" + ECEvent.evtData1 + ", " + ECEvent.evtData2 + " mbps");
                            WriteTelemetryLog("SetDLBW: reason = " + ECEvent.evtType + ", G=" + ECEvent.evtData1 + ", " + ECEvent.evtData2 + " mbps");
                        }
                        else
                        {
                            _Logger.Info("OnExpressConnectNotification: Restore DLBW: reason = " + ECEvent.evtType + ", G=" + ECEvent.evtData1 + ", " + ECEvent.evtData2 + " mbps");
                            WriteTelemetryLog("SetDLBW: reason = " + ECEvent.evtType + ", G=" + ECEvent.evtData1 + ", " + ECEvent.evtData2 + " mbps");
                        }
                        break;
                    case "System":
                        switch (ECEvent.evtType)
                        {
                            case "ProfiledNetworksJson":
                                _Logger.Info("OnExpressConnectNotification:[ProfiledNetworksJson] Profiled APs list has changed.");
                                break;
                            default:
                                break;
                        }
                        break;
                    case "ConnectionStatus":
                        _Logger.Info("OnExpressConnectNotification: ConnectionStatus: reason " + ECEvent.evtType + ", AP [" + ECEvent.evtData1 + "], interface mac " + ECEvent.evtData3 + ", Adapter " + ECEvent.evtData4);
                        WriteTelemetryLog("ConnectionStatus: reason " + ECEvent.evtType + ", AP [" + ECEvent.evtData1 + "], interface mac " + ECEvent.evtData3 + ", Adapter " + ECEvent.evtData4);

                        // Only "Connected" events are relayed, and only when
                        // TelemetrySendAPConnectionEvents is on; without an ExternalService the
                        // event is kept for OnActivate to replay.
                        if (((bool)Settings.Settings.TelemetrySendAPConnectionEvents.Value) &&
                                (ECEvent.evtType == "Connected"))
                        {
                            if (_ExternalService != null)
                            {
                                // EvtData1 = [Network SSID] [interface MAC] and EvtData4 = [Adapter Description] identify the device.
                                _ExternalService.SendTelemetryConnectionStatus_Connected(ECEvent.evtData1, ECEvent.evtData4);
                            }
                            else
                            {
                                // save it up to replay when _ExternalService is created
                                _Early_ConnectionStatus_connected = ECEvent;
                            }
                        }
                        break;
                    case "ConnectionChange":
                        switch (ECEvent.evtType)
                        {
                            case "ExternalDisconnect":
                                _Logger.Info("OnExpressConnectNotification: ConnectionChange: reason " + ECEvent.evtType + ", interface mac " + ECEvent.evtData3 + ", Adapter " + ECEvent.evtData4);
                                WriteTelemetryLog("ConnectionChange: reason " + ECEvent.evtType + ", interface mac " + ECEvent.evtData3 + ", Adapter " + ECEvent.evtData4);
                                break;
                            case "ExternalConnect":
                                if (ECEvent.evtData2 == "Unknown")
                                {
                                    _Logger.Info("OnExpressConnectNotification: ConnectionChange: reason " + ECEvent.evtType + ", NEW AP [" + ECEvent.evtData1 + "], interface mac " + ECEvent.evtData3 + ", Adapter " + ECEvent.evtData4);
                                    WriteTelemetryLog("ConnectionChange: reason " + ECEvent.evtType + ", NEW AP [" + ECEvent.evtData1 + "], interface mac " + ECEvent.evtData3 + ", Adapter " + ECEvent.evtData4);
                                }
                                else
                                {
                                    _Logger.Info("OnExpressConnectNotification: ConnectionChange: reason " + ECEvent.evtType + ", NEW AP [" + ECEvent.evtData1 + "], OLD AP [" + ECEvent.evtData2 + "], interface mac " + ECEvent.evtData3 + ", Adapter " + ECEvent.evtData4);
                                    WriteTelemetryLog("ConnectionChange: reason " + ECEvent.evtType + ", NEW AP [" + ECEvent.evtData1 + "], OLD AP [" + ECEvent.evtData2 + "], interface mac " + ECEvent.evtData3 + ", Adapter " + ECEvent.evtData4);
                                }
                                break;
                            case "Autoswitch":
                                _Logger.Info("OnExpressConnectNotification: ConnectionChange: reason " + ECEvent.evtType + ", NEW AP [" + ECEvent.evtData1 + "], OLD AP [" + ECEvent.evtData2 + "], interface mac " + ECEvent.evtData3 + ", Adapter " + ECEvent.evtData4);
                                WriteTelemetryLog("ConnectionChange: reason " + ECEvent.evtType + ", NEW AP [" + ECEvent.evtData1 + "], OLD AP [" + ECEvent.evtData2 + "], interface mac " + ECEvent.evtData3 + ", Adapter " + ECEvent.evtData4);

                                if (_ExternalService != null)
                                {
                                    // With ExternalService present, it receives the raw new and
                                    // old AP data; otherwise the gain is computed locally from the
                                    // comma-split fields so GetAPSwitchGainInfo stays current.
                                    _ExternalService.SendTelemetryAutoswitch(ECEvent.evtData1, ECEvent.evtData2, ECEvent.evtData4);
                                }
                                else
                                {
                                    try
                                    {
                                        string[] NewCSVItems = ECEvent.evtData1.Split(new char[] { ',' });
                                        string[] OldCSVItems = ECEvent.evtData2.Split(new char[] { ',' });

                                        bool noOldScoreGiven = false; // unused
                                        int percentGain = 0;
                                        ComputeAPSwitchPercentGainAndSave(true, NewCSVItems, OldCSVItems, ref noOldScoreGiven, ref percentGain);
                                    }
                                    catch (Exception eG)
                                    {
                                        if (_Logger != null)
                                        {
                                            _Logger.Error("OnExpressConnectNotification: Score Gain computation - Exception " + eG.Message);
                                        }
                                    }
                                }
                                break;
                            default:
                                _Logger.Info("OnExpressConnectNotification: ConnectionChange: reason " + ECEvent.evtType + ", NEW AP [" + ECEvent.evtData1 + "], OLD AP [" + ECEvent.evtData2 + "], interface mac " + ECEvent.evtData3 + ", Adapter " + ECEvent.evtData4);
                                WriteTelemetryLog("ConnectionChange: reason " + ECEvent.evtType + ", NEW AP [" + ECEvent.evtData1 + "], OLD AP [" + ECEvent.evtData2 + "], interface mac " + ECEvent.evtData3 + ", Adapter " + ECEvent.evtData4);
                                break;
                        }
                        break;
                    case "Suggestion":
                        if (ECEvent.evtType == "AP")
                        {
                            if (ECEvent.evtState)
                            {
                                _Logger.Info("OnExpressConnectNotification: Suggest AP: ssid " + ECEvent.evtData1 + ", NEW AP [" + ECEvent.evtData2 + "], OLD AP [" + ECEvent.evtData3 + "], interface " + ECEvent.evtData4 + ", Adapter " + ECEvent.evtData5);
                                WriteTelemetryLog("Suggest AP: ssid " + ECEvent.evtData1 + ", NEW AP [" + ECEvent.evtData2 + "], OLD AP [" + ECEvent.evtData3 + "], interface " + ECEvent.evtData4 + ", Adapter " + ECEvent.evtData5);
                            }
                            else
                            {
                                _Logger.Info("OnExpressConnectNotification: REMOVE AP Suggestion: ssid " + ECEvent.evtData1 + ", NEW AP [" + ECEvent.evtData2 + "], OLD AP [" + ECEvent.evtData3 + "], interface " + ECEvent.evtData4 + ", Adapter " + ECEvent.evtData5);
                                WriteTelemetryLog("REMOVE AP suggestion: ssid " + ECEvent.evtData1 + ", NEW AP [" + ECEvent.evtData2 + "], OLD AP [" + ECEvent.evtData3 + "], interface " + ECEvent.evtData4 + ", Adapter " + ECEvent.evtData5);
                            }

                            // Toasts are touched only while EnableToasting is true. A new
                            // suggestion first removes the previous one by friendly name, and a
                            // withdrawn suggestion only removes it.
                            if ((bool)Settings.Settings.EnableToasting.Value)
                            {
                                if (ECEvent.evtState)
                                {
                                    try
                                    {
                                        RemoveToastFromActionCenterByFriendlyName(APSuggestionToastFriendlyName);
                                        // The converted SSID is used only in the log lines; the
                                        // toast receives the raw evtData1.
                                        string ssid = _ExpressConnect.ToUnicodeString(ECEvent.evtData1);
                                        if (SendBetterNetworkSsidToast(ECEvent.evtData1))
                                        {
                                            _Logger.Info("OnExpressConnectNotification: SendBetterNetworkSsidToast(orig=" + ECEvent.evtData1 + ", uni = " + ssid + ") succeeded");
                                        }
                                        else
                                        {
                                            _Logger.Info("OnExpressConnectNotification: SendBetterNetworkSsidToast(orig=" + ECEvent.evtData1 + ", uni = " + ssid + ") failed");
                                        }
                                    }
                                    catch (Exception eF)
                                    {
                                        if (_Logger != null)
                                        {
                                            _Logger.Error("OnExpressConnectNotification: AP Suggestion - Exception " + eF.Message);
                                        }
                                    }
                                }
                                else
                                {
                                    RemoveToastFromActionCenterByFriendlyName(APSuggestionToastFriendlyName);
                                }
                            }
                        }
                        break;
                    case "Hardware":
                        if (ECEvent.evtType == "UpgradeAP")
                        {
                            List<KeyValuePair<string, string>> keyValuePairs;
                            keyValuePairs = new List<KeyValuePair<string, string>>();
                            // The key-value list is filled and the event saved through the
                            // matching callback; the list is not used after this call.
                            BuildTelemtryKVP_HardwareUpgrade(ECEvent, ref keyValuePairs, true /*SaveEvent*/, SaveEvent_UpgradeAP);
                        }
                        else if (ECEvent.evtType == "UpgradeAdapter")
                        {
                            List<KeyValuePair<string, string>> keyValuePairs;
                            keyValuePairs = new List<KeyValuePair<string, string>>();
                            BuildTelemtryKVP_HardwareUpgrade(ECEvent, ref keyValuePairs, true /*SaveEvent*/, SaveEvent_UpgradeAdapter);
                        }
                        break;

                    case "StreamDetect":
                        {
                            if (ECEvent.evtType == "RTAudio")
                            {
                                String timestampStr = ECEvent.evtTimestamp;

                                // NAME
                                String name = ECEvent.evtData1;
                                String eventid = ECEvent.FQN() + name;

                                // DESCRIPTION
                                String description = ECEvent.evtData2;

                                // CATEGORY
                                String category = ECEvent.evtData3;

                                // PRIORITY
                                String intensity = ECEvent.evtData4;

                                // TYPE
                                String streamtype = ECEvent.evtData5;

                                try
                                {
                                    // Parsing the timestamp checks that it is valid before
                                    // anything is logged; an unparsable timestamp logs a warning
                                    // and skips the CONFERENCE line.
                                    DateTime ts = DateTime.Parse(timestampStr, null, DateTimeStyles.RoundtripKind);
                                    if (ECEvent.evtState)
                                    {
                                        WriteTelemetryLog("CONFERENCE-START " + name + " " + timestampStr);
                                    }
                                    else
                                    {
                                        WriteTelemetryLog("CONFERENCE-STOP " + name + " " + timestampStr);
                                    }
                                }
                                catch (Exception eSD)
                                {
                                    _Logger.Warn("OnExpressConnectNotification - [RTAudio] EXCEPTION - " + eSD.Message);
                                }
                            } break;
                        }
                    default:
                        // Categories without a case, including RTAudio-less StreamDetect events
                        // that fall through from the case above, are logged as ignored.
                        _Logger.Info("OnExpressConnectNotification:[ignore] " + ECEvent.evtTimestamp + ", " + ECEvent.ToString());
                        break;
                }
            }
        }


        internal static string NetworkInterfaceType2String(int value)
        {
            try
            {
                // Clears the low byte and shifts the rest down; for example 0x00000205 becomes 2.
                // The shift on int is arithmetic, so a negative input stays negative, and a value
                // with no matching member converts to its number text.
                MibeNo.NetworkInterfaceType_Type bits =
                    (MibeNo.NetworkInterfaceType_Type)((value & unchecked((int)0xFFFFFF00)) >> 8);
                return bits.ToString();
            }
            catch (Exception e)
            {
                _Logger.Warn(String.Format("NetworkInterfaceType2String({0}) - EXCEPTION - {1}", value, e.Message));
            }
            return "UNDEFINED";
        }

        #endregion
    }
}
