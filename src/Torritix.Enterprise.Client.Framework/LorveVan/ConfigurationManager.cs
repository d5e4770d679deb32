/*
 * Keeps a local set of per-group XML configuration files and a metadata record in step with a
 * signed cabinet package, first from the copy in the install folder and later from a downloaded
 * copy. Initialize either adopts the saved metadata, when it is newer than the installed cabinet,
 * or verifies, extracts, merges and saves the installed cabinet. SetupAutoUpdate creates a
 * persisted scheduler and a recurring event whose expiry starts StartDownloadAsync. The transfer's
 * progress reports drive ProgressChanged, which checks checksum and timestamp before running the
 * same load-and-save path on the download. Most failures queue a single one-time retry a day
 * later, and _Locker serializes the two paths that rewrite the shared _Metadata and the Current
 * folder. The class also reads and deletes policy values under a machine registry key.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Obviria.Logger;
using Torritix.Obviria.Scheduler;
using Torritix.Obviria.Transfer;
using Torritix.Obviria.Verification;
using Torritix.Client.Framework.Common;
using Microsoft.Win32;
using Shell32;

namespace LorveVan
{
    /// <summary>
    /// Static, so every caller shares one metadata record, one scheduler and one registry key for
    /// the process lifetime.
    /// </summary>
    public static class ConfigurationManager
    {
        /// <summary>
        /// Folder names below ROOT_FOLDER: the installed cabinet sits under the install folder,
        /// while Temporary, Extracted, Downloads, Current and Schedule sit under the environment
        /// folder.
        /// </summary>
        private const string ROOT_FOLDER = "AppConfig";
        private const string TEMP_FOLDER = "Temporary";
        private const string EXTRACTED_FOLDER = "Extracted";
        private const string DOWNLOADS_FOLDER = "Downloads";
        private const string CURRENT_FOLDER = "Current";
        private const string METADATA_XML = "Metadata.xml";
        private const string CORE_SETTINGS_XML = "CoreSettings.xml";
        private const string CAB_FILE_NAME = "AppConfigSettings.cab";
        private const string INDEX_CONFIG_FILE_NAME = "IndexConfig.xml";
        private const string SCHEDULER_FILE_NAME = "Scheduler.dat";
        private const string CONFIG_EXTENSION = ".xml";
        private const string SCHEDULER_FOLDER = "Schedule";
        /// <summary>
        /// Kept as a string so it goes through the same Convert.ToInt32 call as an interval read
        /// from CoreSettings.xml.
        /// </summary>
        private const string DEFAULT_CONFIG_FILE_UPDATE_INTERVAL_IN_DAYS = "14";
        /// <summary>
        /// Scheduler event ids; the regular and one-time updates are told apart by these values
        /// when checking whether an event is already registered.
        /// </summary>
        private const int REGULAR_UPDATE_EVENT_ID = 1;
        private const int ONE_TIME_UPDATE_EVENT_ID = 2;
        /// <summary>
        /// An AppSettings entry overrides the built-in download address; the value is read once,
        /// when the type is first used.
        /// </summary>
        private static readonly string CAB_URL = System.Configuration.ConfigurationManager.AppSettings.Get("AppConfigSettingsUrl") ?? "https://config-updates.example/Optimizer/Production/AppConfig/AppConfigSettings.cab";
        private static readonly string _InstallFolder = ApplicationData.InstallFolder;
        private static readonly string _EnvironmentFolder = ApplicationData.EnvironmentFolder;
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ConfigurationManager));
        /// <summary>
        /// Signature check applied to a cabinet before it is copied or expanded; a cabinet that
        /// fails it is never extracted.
        /// </summary>
        private static readonly Func<string, bool> _IsTorritixSigned = VerificationProvider.IsTorritixSigned;
        private static readonly IFileTransferManager _FileTransferManager = FileTransferManagerFactory.GetTransferManager(typeof(ConfigurationManager).FullName);

        /// <summary>
        /// Selects the ConfigMap in IndexConfig.xml; the static constructor replaces it with the
        /// AppVersion app setting when that is set.
        /// </summary>
        private static string _AppVersion = "1.0";
        /// <summary>
        /// Both values are filled once by a WMI query in the static constructor and pick the
        /// platform and LOB configs during each load.
        /// </summary>
        private static string _BiosId = string.Empty;
        private static SystemModel _Model = SystemModel.Unknown;
        private static readonly string _AppId = typeof(ConfigurationManager).FullName;
        /// <summary>
        /// Never assigned, so scheduled downloads pass a null progress sink and report only through
        /// ProgressChanged.
        /// </summary>
        private static readonly IProgress<IFileTransferOperation> _AutoUpdateProgressChangedHandler = null;
        /// <summary>
        /// Shared record of which config files were chosen plus the checksum and timestamp of the
        /// active cabinet; the Load* methods write its name fields and SaveAppConfig persists it as
        /// Metadata.xml.
        /// </summary>
        private static Metadata _Metadata = new Metadata();
        /// <summary>
        /// Null until SetupAutoUpdate runs; RegisterOneTimeUpdate checks for this and does nothing
        /// before then.
        /// </summary>
        private static IScheduler _Scheduler;
        /// <summary>
        /// Guards the load-and-save sequence in Initialize and in ProgressChanged so a startup load
        /// and a finished download cannot interleave their writes to the Current folder.
        /// </summary>
        private static readonly object _Locker = new object();
        private static readonly IPathValidator _PathValidator = new PathValidator();
        /// <summary>
        /// Opened writable so DeleteTelemetryConsent can remove a value; the null-conditional chain
        /// leaves this null when any key level is missing, and the policy methods handle that case.
        /// </summary>
        private static readonly RegistryKey _ConfigPolicyRegistryKey =
            Registry.LocalMachine.OpenSubKey("Software", true)?.OpenSubKey("Torritix", true)?.OpenSubKey("RalveZa", true)?.OpenSubKey("ConfigPolicy", true);

        /// <summary>
        /// Cabinet shipped with the install; its creation time is the baseline that saved metadata
        /// must beat in Initialize.
        /// </summary>
        private static string InstalledConfigPath
        {
            get { return Path.Combine(_InstallFolder, ROOT_FOLDER, CAB_FILE_NAME); }
        }

        private static string TempConfigFolderPath
        {
            get { return Path.Combine(_EnvironmentFolder, ROOT_FOLDER, TEMP_FOLDER); }
        }

        private static string TempConfigPath
        {
            get { return Path.Combine(TempConfigFolderPath, CAB_FILE_NAME); }
        }

        private static string DownloadedConfigFolderPath
        {
            get { return Path.Combine(_EnvironmentFolder, ROOT_FOLDER, DOWNLOADS_FOLDER); }
        }

        private static string DownloadedConfigPath
        {
            get { return Path.Combine(DownloadedConfigFolderPath, CAB_FILE_NAME); }
        }

        private static string ExtractedFolderPath
        {
            get { return Path.Combine(_EnvironmentFolder, ROOT_FOLDER, EXTRACTED_FOLDER); }
        }

        private static string CurrentFolderPath
        {
            get { return Path.Combine(_EnvironmentFolder, ROOT_FOLDER, CURRENT_FOLDER); }
        }

        private static string ScheduleFolderPath
        {
            get { return Path.Combine(_EnvironmentFolder, ROOT_FOLDER, SCHEDULER_FOLDER); }
        }

        /// <summary>
        /// Runs once before first use, so the app version and the hardware lookup are fixed for the
        /// process lifetime.
        /// </summary>
        static ConfigurationManager()
        {
            var appVersion = System.Configuration.ConfigurationManager.AppSettings.Get("AppVersion");
            if (!string.IsNullOrEmpty(appVersion))
            {
                _AppVersion = appVersion;
            }
            // Failure here is only logged and leaves Unknown and an empty id, which later makes
            // LoadLobConfig and LoadPlatformConfig return null.
            LoadModelAndBiosId(ref _Model, ref _BiosId);
        }

        /// <summary>
        /// Run before SetupAutoUpdate; it ensures the Current folder holds usable group files, and
        /// any retry it requests is only queued if the scheduler already exists.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                lock (_Locker)
                {
                    Directory.CreateDirectory(ScheduleFolderPath);
                    Directory.CreateDirectory(CurrentFolderPath);

                    // get timestamp of installed config
                    long? tsInstalledConfig = File.Exists(InstalledConfigPath) ? (long?)File.GetCreationTime(InstalledConfigPath).ToFileTime() : null;

                    // Saved metadata is trusted only if it parses and carries both a checksum and
                    // a timestamp; a missing or partial file falls through to reloading the
                    // installed cabinet.
                    if (ConfigurationFile.ReadFromFile(out Metadata metadata, Path.Combine(CurrentFolderPath, METADATA_XML)) &&
                        metadata != null && !string.IsNullOrEmpty(metadata.Checksum) && metadata.Timestamp != null)
                    {
                        // Timestamps are FILETIME ticks stored as strings; for example, metadata
                        // 150 against an installed cabinet at 100 keeps the current files, while
                        // metadata 90 means a newer cabinet was installed and is reloaded.
                        if (tsInstalledConfig == null || Convert.ToInt64(metadata.Timestamp) > tsInstalledConfig)
                        {
                            _Metadata = metadata;
                            return;
                        }
                    }

                    // fallback if failed to reading metadata (current config) because metadata not exists or corrupted
                    // or timestamp from metadata is older than installed config.
                    if (!LoadAppConfig(InstalledConfigPath, out AppConfig appConfig))
                    {
                        // appConfig still holds the DefaultConfig created in LoadAppConfig, so the
                        // save below goes ahead with whatever that object contains.
                        RegisterOneTimeUpdate();
                        _Logger.Error("Initialize: Failed to load AppConfigSettings.cab. Use hard-coded default config.");
                    }

                    // Records the installed cabinet's time, or null when it is missing, so a later
                    // download older than it is dropped in ProgressChanged.
                    _Metadata.Timestamp = tsInstalledConfig?.ToString();
                    // Runs whether or not the load succeeded, rewriting the group files and
                    // Metadata.xml.
                    SaveAppConfig(appConfig);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("ConfigurationManager: Failed to initialize by installed config: AppConfigSettings.cab", ex);
            }
        }

        /// <summary>
        /// Each call adds another Scheduler_AutoUpdate subscription to the same scheduler, so
        /// repeated calls would start one download per subscription when an event expires.
        /// </summary>
        public static void SetupAutoUpdate()
        {
            try
            {
                if (_Scheduler == null)
                {
                    // The scheduler state lives in Scheduler.dat under the Schedule folder, which
                    // Initialize creates.
                    _Scheduler = Scheduler.GetScheduler(Path.Combine(ScheduleFolderPath, SCHEDULER_FILE_NAME));
                }

                _Scheduler.EventExpired += Scheduler_AutoUpdate;
                _Scheduler.Start();

                // Reads the CoreSettings group file that SaveAppConfig wrote, so the interval
                // comes from the last saved configuration.
                ConfigurationFile.ReadFromFile(out AppConfig appConfig, Path.Combine(CurrentFolderPath, CORE_SETTINGS_XML));
                // Looks up group CoreSettings and its property
                // CheckForConfigFileUpdateIntervalInDays by case-insensitive name; any missing
                // link in the chain yields null.
                var days = appConfig?.Groups?.FirstOrDefault(g => CORE_SETTINGS_XML.Replace(CONFIG_EXTENSION, string.Empty).Equals(g?.Name, StringComparison.OrdinalIgnoreCase))
                    ?.Properties?.FirstOrDefault(p => "CheckForConfigFileUpdateIntervalInDays".Equals(p?.Name, StringComparison.OrdinalIgnoreCase))?.Value?.Text;
                if (days == null)
                {
                    days = DEFAULT_CONFIG_FILE_UPDATE_INTERVAL_IN_DAYS;
                }

                // Only registered when absent, so an existing event keeps its old interval even if
                // the configured number of days has changed.
                if (!_Scheduler.GetEvents(_AppId).Any(e => e.EventID == (EventID)REGULAR_UPDATE_EVENT_ID))
                {
                    // A non-numeric days value throws here and is logged below, leaving no regular
                    // event; the time of day is one hour from now, so 09:30 gives a daily slot at
                    // 10:30.
                    _Scheduler.RegisterEveryNumberOfDaysEvent(_AppId, (EventID)REGULAR_UPDATE_EVENT_ID, Convert.ToInt32(days), DateTime.Now.AddHours(1).TimeOfDay);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("ConfigurationManager: Failed to setup regular update in scheduler", ex);
            }
        }

        /// <summary>
        /// The enum member's name is the registry value name; with no key or no value the default
        /// is returned.
        /// </summary>
        public static string GetConfigPolicy(ConfigPolicy configPolicy, string defaultValue = "")
        {
            return RegistryHelper.GetRegKeyString(_ConfigPolicyRegistryKey, EnumGetName(configPolicy), defaultValue);
        }

        public static bool GetConfigPolicyValue(ConfigPolicy configPolicy)
        {
            // True only when the stored text parses as a boolean true, such as "True" or "true";
            // missing, empty or other text gives false.
            return bool.TryParse(GetConfigPolicy(configPolicy), out bool value) && value;
        }

        public static void DeleteTelemetryConsent()
        {
            if (_ConfigPolicyRegistryKey is null)
            {
                return;
            }

            var name = EnumGetName(ConfigPolicy.TelemetryConsent);
            if (!string.IsNullOrEmpty(name))
            {
                // Passing false means a value that is already absent raises no exception.
                _ConfigPolicyRegistryKey.DeleteValue(name, false);
            }
        }

        private static string EnumGetName<T>(T value) where T : Enum
        {
            return System.Enum.GetName(typeof(T), value);
        }

        /// <summary>
        /// Read configuration from the given AppConfigSettings.cab
        /// </summary>
        private static bool LoadAppConfig(string filePath, out AppConfig config)
        {
            // Assigned first so the out value is set on every return path, including failures;
            // Initialize saves it even when false is returned.
            config = new DefaultConfig();

            try
            {
                if (!File.Exists(filePath))
                {
                    _Logger.Error("LoadAppConfig: Config AppConfigSettings.cab does not exist");
                    return false;
                }

                // Verify the signature of AppConfigSettings.cab
                if (!_IsTorritixSigned(filePath))
                {
                    _Logger.Error("LoadAppConfig: Config AppConfigSettings.cab is not properly signed");
                    return false;
                }

                // create 'Temporary' folder
                Directory.CreateDirectory(TempConfigFolderPath);

                // copy AppConfigSettings.cab to 'Temporary' folder
                File.Copy(filePath, TempConfigPath, true);

                // expand AppConfigSettings.cab to 'Extracted' folder
                if (!ExpandCabFileInStaThread(TempConfigPath, ExtractedFolderPath))
                {
                    return false;
                }

                // load IndexConfig.xml from 'Extracted' folder
                var indexConfig = LoadIndexConfig();
                if (indexConfig == null)
                {
                    _Logger.Error("LoadAppConfig: Failed to load IndexConfig.xml");
                    return false;
                }

                // load version config
                var versionConfig = LoadVersionConfig(indexConfig);
                if (versionConfig == null)
                {
                    _Logger.Error($"LoadAppConfig: Failed to load version config {_Metadata.VersionConfig}");
                    return false;
                }

                // Only the index and version configs are required; a null default, LOB or platform
                // config is skipped by MergeConfigs and the load still succeeds.
                var defaultConfig = LoadDefaultConfig(versionConfig);
                var lobConfig = LoadLobConfig(versionConfig);
                var platformConfig = LoadPlatformConfig(versionConfig);
                // Order sets precedence, since later merges overwrite earlier values: a property
                // set to 1 in the default config and 2 in the platform config ends as 2.
                MergeConfigs(config, defaultConfig);
                MergeConfigs(config, lobConfig);
                MergeConfigs(config, platformConfig);

                return true;
            }
            catch (Exception ex)
            {
                _Logger.Error("LoadAppConfig: Failed to load AppConfigSettings.cab", ex);
                return false;
            }
            finally
            {
                // The Temporary copy is removed whatever the outcome; the Extracted folder is left
                // until the next expansion wipes it.
                try
                {
                    if (Directory.Exists(TempConfigFolderPath))
                    {
                        Directory.Delete(TempConfigFolderPath, true);
                    }
                }
                catch (Exception ex)
                {
                    _Logger.Error("LoadAppConfig: Failed to delete Temporary folder", ex);
                }
            }
        }

        /// <summary>
        /// Overlays source onto target in place; groups and properties match by name ignoring case,
        /// and matching entries get source's value and value list.
        /// </summary>
        private static void MergeConfigs(AppConfig target, AppConfig source)
        {
            if (target == null || source == null)
            {
                return;
            }

            // Overwritten by each non-null source, so the final version comes from the last config
            // merged, the platform config when it loaded.
            target.ConfigVersion = source.ConfigVersion;

            // merge groups and properties
            if (target.Groups == null)
            {
                // Takes source's Group objects into a new list rather than copying each group, so
                // later merges change those same objects.
                target.Groups = new List<Group>(source.Groups);
                return;
            }

            // Groups with no name cannot be matched and are skipped.
            foreach (var group in source.Groups)
            {
                if (string.IsNullOrEmpty(group.Name))
                {
                    continue;
                }

                // A group found here is merged property by property; an unmatched group is added
                // with a copy of its property list.
                var targetGroup = target.Groups.FirstOrDefault(g => group.Name.Equals(g.Name, StringComparison.OrdinalIgnoreCase));
                if (targetGroup == null)
                {
                    // add not existed group with its properties
                    target.Groups.Add(new Group(group.Name, group.Properties == null ? null : new List<Property>(group.Properties)));
                    continue;
                }
                else if (targetGroup.Properties == null)
                {
                    // replace group properties
                    targetGroup.Properties = group.Properties == null ? null : new List<Property>(group.Properties);
                    continue;
                }

                // A source group with no properties leaves the target group's properties
                // unchanged.
                foreach (var property in group.Properties ?? Enumerable.Empty<Property>())
                {
                    if (string.IsNullOrEmpty(property.Name))
                    {
                        continue;
                    }

                    var targetProperty = targetGroup.Properties.FirstOrDefault(p => property.Name.Equals(p.Name, StringComparison.OrdinalIgnoreCase));
                    if (targetProperty == null)
                    {
                        // add not existed property
                        targetGroup.Properties.Add(new Property(property.Name, property.Value == null ? null : new Value(property.Value.Text), property.ValueList == null ? null : new ValueList(new List<Value>(property.ValueList.Values))));
                    }
                    else
                    {
                        // replace value and value list
                        targetProperty.Value = property.Value == null ? null : new Value(property.Value.Text);
                        // Both fields are replaced even when source's is null, so a null in a
                        // later config clears the earlier value.
                        targetProperty.ValueList = property.ValueList == null ? null : new ValueList(new List<Value>(property.ValueList.Values));
                    }
                }
            }
        }

        /// <summary>
        /// Any read failure is logged and turned into null, which LoadAppConfig treats as a failed
        /// load.
        /// </summary>
        private static IndexConfig LoadIndexConfig()
        {
            try
            {
                ConfigurationFile.ReadFromFile(out IndexConfig indexConfig, Path.Combine(ExtractedFolderPath, INDEX_CONFIG_FILE_NAME));
                return indexConfig;
            }
            catch
            {
                _Logger.Error("LoadIndexConfig: Failed to get Index Config");
            }

            return null;
        }

        /// <summary>
        /// Returns null, leaving LoadAppConfig to fail, when no map name is found, the validator
        /// rejects the file, or reading throws.
        /// </summary>
        private static AppConfig LoadVersionConfig(IndexConfig indexConfig)
        {
            AppConfig appConfig = null;

            try
            {
                // Exact, case-sensitive match on the app version; a null ConfigMaps list throws
                // and is caught below.
                var configMap = indexConfig.ConfigMaps.FirstOrDefault(c => c.AppVersion.Equals(_AppVersion));
                // Falls back to the first map, so an app version of 1.0 with no matching map still
                // loads the first listed config; the chosen name is kept in the metadata.
                _Metadata.VersionConfig = configMap?.Text ?? indexConfig.ConfigMaps.FirstOrDefault()?.Text;
                if (string.IsNullOrEmpty(_Metadata.VersionConfig))
                {
                    _Logger.Error($"LoadVersionConfig: Failed to get config from any version in IndexConfig.xml");
                    return null;
                }

                // The name from the index is only read as a file when the validator resolves it to
                // an existing file under the Extracted folder; otherwise null is returned.
                if (_PathValidator.ValidateExistedFilePath(ExtractedFolderPath, _Metadata.VersionConfig + CONFIG_EXTENSION, out var versionConfigPath, true))
                {
                    ConfigurationFile.ReadFromFile(out appConfig, versionConfigPath);
                }
            }
            catch
            {
                _Logger.Error("LoadVersionConfig: Failed to get version Config");
            }

            return appConfig;
        }

        /// <summary>
        /// Looks up group DefaultConfig and its property Default in the version config; the
        /// property's text is the base file name, without extension.
        /// </summary>
        private static AppConfig LoadDefaultConfig(AppConfig versionConfig)
        {
            AppConfig appConfig = null;

            try
            {
                _Metadata.DefaultConfig = versionConfig?.Groups?.FirstOrDefault(g => "DefaultConfig".Equals(g?.Name, StringComparison.OrdinalIgnoreCase))
                    ?.Properties?.FirstOrDefault(p => "Default".Equals(p?.Name, StringComparison.OrdinalIgnoreCase))?.Value?.Text;
                if (string.IsNullOrEmpty(_Metadata.DefaultConfig))
                {
                    _Logger.Error($"LoadDefaultConfig: Failed to load {_Metadata.DefaultConfig + CONFIG_EXTENSION}");
                    return null;
                }

                // As in LoadVersionConfig, a name the validator rejects yields null without an
                // error log.
                if (_PathValidator.ValidateExistedFilePath(ExtractedFolderPath, _Metadata.DefaultConfig + CONFIG_EXTENSION, out var defaultConfigPath, true))
                {
                    ConfigurationFile.ReadFromFile(out appConfig, defaultConfigPath);
                }
            }
            catch
            {
                _Logger.Error("LoadDefaultConfig: Failed to get default Config");
            }

            return appConfig;
        }

        /// <summary>
        /// Chooses a file by hardware model: the ConfigByLOB group holds one property per model
        /// name, whose text names the config file.
        /// </summary>
        private static AppConfig LoadLobConfig(AppConfig versionConfig)
        {
            AppConfig appConfig = null;

            try
            {
                // Unknown means the WMI lookup found no matching model, so no LOB layer is
                // applied.
                if (_Model == SystemModel.Unknown)
                {
                    _Logger.Error("LoadLobConfig: Failed to load Lob config due to unknown model");
                    return null;
                }

                // Property names are compared ignoring case against the enum member name set by
                // LoadModelAndBiosId.
                _Metadata.LobConfig = versionConfig.Groups?.FirstOrDefault(g => "ConfigByLOB".Equals(g?.Name, StringComparison.OrdinalIgnoreCase))
                    ?.Properties?.FirstOrDefault(p => _Model.ToString().Equals(p?.Name, StringComparison.OrdinalIgnoreCase))?.Value?.Text;
                if (string.IsNullOrEmpty(_Metadata.LobConfig))
                {
                    _Logger.Info("LoadLobConfig: Failed to get lobConfig");
                    return null;
                }

                if (_PathValidator.ValidateExistedFilePath(ExtractedFolderPath, _Metadata.LobConfig + CONFIG_EXTENSION, out var lobConfigPath, true))
                {
                    ConfigurationFile.ReadFromFile(out appConfig, lobConfigPath);
                }
            }
            catch
            {
                _Logger.Error("LoadLobConfig: Failed to get lobConfig");
            }

            return appConfig;
        }

        /// <summary>
        /// Chooses a file by BIOS SKU: the ConfigByPlatform group holds one property per SKU, whose
        /// text names the config file.
        /// </summary>
        private static AppConfig LoadPlatformConfig(AppConfig versionConfig)
        {
            AppConfig appConfig = null;

            try
            {
                // An empty id leaves the merge with only the default and LOB layers.
                if (string.IsNullOrEmpty(_BiosId))
                {
                    _Logger.Error("LoadPlatformConfig: Failed to load platform config due to null or empty BiosId");
                    return null;
                }

                // A SKU with no property here is logged as an unknown platform at Info level, not
                // treated as an error.
                var property = versionConfig.Groups?.FirstOrDefault(g => "ConfigByPlatform".Equals(g?.Name, StringComparison.OrdinalIgnoreCase))
                    ?.Properties?.FirstOrDefault(p => _BiosId.Equals(p?.Name, StringComparison.OrdinalIgnoreCase));
                _Metadata.PlatformConfig = property?.Value?.Text;
                if (string.IsNullOrEmpty(_Metadata.PlatformConfig))
                {
                    _Logger.Info($"LoadPlatformConfig: Unknown platform: {_BiosId}");
                    return null;
                }

                if (_PathValidator.ValidateExistedFilePath(ExtractedFolderPath, _Metadata.PlatformConfig + CONFIG_EXTENSION, out var platformConfigPath, true))
                {
                    ConfigurationFile.ReadFromFile(out appConfig, platformConfigPath);
                }
            }
            catch
            {
                _Logger.Error("LoadPlatformConfig: Failed to get Platform Config");
            }

            return appConfig;
        }

        /// <summary>
        /// Fills the fields through ref arguments so the static constructor can write them
        /// directly; a failing WMI query leaves both unchanged.
        /// </summary>
        private static void LoadModelAndBiosId(ref SystemModel model, ref string biosId)
        {
            try
            {
                // get lob model info
                using (var searcher = new ManagementObjectSearcher(new SelectQuery("Select Model, SystemSKUNumber from Win32_ComputerSystem")))
                {
                    // Each returned row overwrites the SKU, so with several rows the last row's
                    // SKU wins and a null property gives a null id.
                    foreach (var obj in searcher.Get())
                    {
                        string _model = (string)obj.GetPropertyValue("Model");
                        if (!string.IsNullOrEmpty(_model))
                        {
                            // The first enum name, in the order Enum.GetNames returns them, that
                            // appears anywhere in the uppercased model string is chosen.
                            foreach (var name in Enum.GetNames(typeof(SystemModel)))
                            {
                                if (_model.ToUpper().Contains(name.ToUpper()))
                                {
                                    Enum.TryParse(name, true, out model);
                                    break;
                                }
                            }
                        }

                        // SystemSKUNumber is read as the BIOS id that LoadPlatformConfig looks up.
                        biosId = (string)obj.GetPropertyValue("SystemSKUNumber");
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("LoadModelAndBiosId: Failed to load LOB or BIOS ID", ex);
            }
        }

        /// <summary>
        /// Shell folder objects are COM objects used from a single-threaded apartment, so
        /// extraction runs on a dedicated STA thread and the caller blocks until it ends.
        /// </summary>
        private static bool ExpandCabFileInStaThread(string cabFile, string destFolder)
        {
            bool expanded = false;

            try
            {
                // convert relative path to absolute path if necessary, so that STA thread could work if using relative path.
                if (!Path.IsPathRooted(cabFile))
                {
                    // Relative paths are resolved against the current directory before the worker
                    // thread starts.
                    cabFile = Path.Combine(Directory.GetCurrentDirectory(), cabFile);
                }

                if (!Path.IsPathRooted(destFolder))
                {
                    destFolder = Path.Combine(Directory.GetCurrentDirectory(), destFolder);
                }

                // The lambda sets the captured expanded flag; after Join the caller reads it, so
                // any exception inside leaves it false.
                Thread expandCabThread = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        // ensure the destFolder is empty
                        if (Directory.Exists(destFolder))
                        {
                            Directory.Delete(destFolder, true); // delete it entirely if it exists
                        }
                        Directory.CreateDirectory(destFolder); // create a new one

                        // The cabinet is opened as a shell folder and its items are copied into
                        // the empty destination.
                        Shell shell = new Shell();
                        Folder targetFolder = shell.NameSpace(destFolder);
                        Folder sourceFolder = shell.NameSpace(cabFile);
                        targetFolder.CopyHere(sourceFolder.Items(), 1044); // 1044 means yes to all files without UI
                        // Only reached when CopyHere returns without throwing.
                        expanded = true;
                    }
                    catch (Exception ex)
                    {
                        _Logger.Error("ExpandCabFileInStaThread: Files cannot be extracted", ex);
                    }
                }));

                // Must be set before Start; the apartment state cannot change once the thread
                // runs.
                expandCabThread.SetApartmentState(ApartmentState.STA);
                expandCabThread.Start();
                // Makes the method synchronous, so callers see the extracted files as soon as it
                // returns.
                expandCabThread.Join();

                return expanded;
            }
            catch (Exception ex)
            {
                _Logger.Error("ExpandCabFileInStaThread: Failed to start STA thread to expand AppConfigSettings.cab", ex);
                return false;
            }
        }

        /// <summary>
        /// Writes one file per group into the Current folder and then Metadata.xml; files for
        /// groups no longer present are not removed.
        /// </summary>
        private static void SaveAppConfig(AppConfig appConfig)
        {
            try
            {
                // extract core config from default config to separated files for each group
                var folderFullPath = Path.GetFullPath(CurrentFolderPath);
                // A null group list throws, which is caught below, so nothing is written and the
                // metadata is not updated.
                foreach (var group in appConfig.Groups)
                {
                    AppConfig config = new AppConfig
                    {
                        Groups = new List<Group>() { group },
                    };

                    var fileName = group.Name + CONFIG_EXTENSION;
                    // Path.Combine would ignore the folder when given a rooted name, so a group
                    // whose name is a rooted path is skipped instead of written elsewhere.
                    if (!Path.IsPathRooted(fileName))
                    {
                        ConfigurationFile.WriteToFile(config, Path.Combine(folderFullPath, fileName));
                    }
                }

                // save to metadata file
                _Metadata.ConfigVersion = appConfig.ConfigVersion;
                // Written after the group files, so the metadata reflects the set just saved, with
                // ConfigVersion taken from the merged config.
                ConfigurationFile.WriteToFile(_Metadata, Path.Combine(folderFullPath, METADATA_XML));
            }
            catch (Exception ex)
            {
                _Logger.Error("SaveAppConfig: Failed to update configuration", ex);
            }
        }

        /// <summary>
        /// Resolves to true only when the transfer reports Success; the cabinet is processed in
        /// ProgressChanged, and the Downloads folder is removed before this returns.
        /// </summary>
        public static async Task<bool> StartDownloadAsync(CancellationToken cancellationToken, IProgress<IFileTransferOperation> progress = null)
        {
            // Completed by progress reports rather than by the transfer call, which only starts
            // the download.
            var tcs = new TaskCompletionSource<bool>();
            // A default registration is disposed harmlessly in finally when the token cannot be
            // cancelled.
            var ctr = new CancellationTokenRegistration();

            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    _Logger.Info("StartDownloadAsync: Task canceled");
                    return false;
                }

                // ProgressChanged is the handler given to the constructor, and Progress<T> runs it
                // before raising the event for the same report, so the downloaded cabinet is
                // processed before the task completes.
                var transferProgress = new Progress<IFileTransferOperation>(ProgressChanged);
                // Error and OffNetwork do not complete the task, so the await keeps waiting for a
                // later Success, Failed or Canceled report.
                transferProgress.ProgressChanged += (s, e) =>
                {
                    progress?.Report(e);
                    switch (e.TransferStatus)
                    {
                        case TransferOperationStatus.Error:
                        case TransferOperationStatus.OffNetwork:
                            break;
                        case TransferOperationStatus.Success:
                            tcs.TrySetResult(true);
                            break;
                        case TransferOperationStatus.Canceled:
                            tcs.TrySetCanceled();
                            break;
                        case TransferOperationStatus.Failed:
                            tcs.TrySetResult(false);
                            break;
                    }
                };


                // create 'Downloads' folder
                Directory.CreateDirectory(DownloadedConfigFolderPath);

                var uri = new Uri(CAB_URL);
                var transfer = await _FileTransferManager.CreateOperationAsync(uri, DownloadedConfigPath, transferProgress).ConfigureAwait(false);
                // Uses the system default proxy address resolved for this URI.
                transfer.Proxy = new WebProxy(WebRequest.DefaultWebProxy.GetProxy(uri));

                // The callback cancels both the transfer and the task, so the await below throws
                // and the catch returns false without queueing a retry.
                if (cancellationToken.CanBeCanceled)
                {
                    ctr = cancellationToken.Register(() =>
                    {
                        _Logger.Info("StartDownloadAsync: Task canceled");
                        transfer.Cancel();
                        tcs.TrySetCanceled();
                    });
                }

                transfer.NoProgressTimeout = 0;
                transfer.Start();

                // A cancellation before this point returns false at once; one during the await
                // throws TaskCanceledException into the catch.
                return !tcs.Task.IsCanceled && await tcs.Task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Only non-cancellation failures, such as an error while creating the operation,
                // queue the next-day retry.
                if (!tcs.Task.IsCanceled)
                {
                    RegisterOneTimeUpdate();
                }
                _Logger.Error("StartDownloadAsync: Failed to start downloading AppConfigSettings.cab " + ex.StackTrace, ex);
                return false;
            }
            finally
            {
                // Unregisters the callback so a later cancel does not touch a finished transfer.
                ctr.Dispose();

                try
                {
                    // Runs after the result is known, so the downloaded cabinet is deleted only
                    // once ProgressChanged has handled it.
                    if (Directory.Exists(DownloadedConfigFolderPath))
                    {
                        Directory.Delete(DownloadedConfigFolderPath, true);
                    }
                }
                catch (Exception ex)
                {
                    _Logger.Error($"{nameof(LoadAppConfig)}: Failed to delete {DOWNLOADS_FOLDER} folder {ex}");
                }
            }
        }

        /// <summary>
        /// Called for every progress report; terminal statuses do the work, and other statuses fall
        /// through the switch unchanged.
        /// </summary>
        private static void ProgressChanged(IFileTransferOperation transfer)
        {
            // A reported exception queues the retry and skips the status handling.
            if (transfer.Exception != null)
            {
                RegisterOneTimeUpdate();
                _Logger.Warn($"{nameof(ProgressChanged)}: Failed to download {CAB_FILE_NAME} {transfer.Exception}");
                return;
            }

            switch (transfer.TransferStatus)
            {
                case TransferOperationStatus.Canceled:
                    _Logger.Info($"{nameof(ProgressChanged)}: Download was canceled. File {CAB_FILE_NAME}");
                    break;

                case TransferOperationStatus.Failed: 
                    RegisterOneTimeUpdate();
                    _Logger.Warn($"{nameof(ProgressChanged)}: Failed to download {CAB_FILE_NAME}");
                    break;
                case TransferOperationStatus.Success:
                    _Logger.Info($"{nameof(ProgressChanged)}: Successfully download {CAB_FILE_NAME}");

                    try
                    {
                        lock (_Locker)
                        {
                            // compare checksum
                            var checksum = GetSha2HashString(DownloadedConfigPath);
                            // The hash is uppercase hex without separators; equal to the stored
                            // checksum means the same cabinet is already active, so nothing is
                            // reloaded.
                            if (checksum.Equals(_Metadata.Checksum))
                            {
                                // simply do nothing if the checksum is identified.
                                return;
                            }

                            // compare timestamp
                            var downloadedConfigTimestamp = File.GetCreationTime(DownloadedConfigPath).ToFileTime();
                            // Compares FILETIME ticks; a download created before the active
                            // cabinet's recorded time, for example 90 against 100, is discarded.
                            if (_Metadata.Timestamp != null && downloadedConfigTimestamp < Convert.ToInt64(_Metadata.Timestamp))
                            {
                                _Logger.Info($"Downloaded config ({downloadedConfigTimestamp}) is older than current config ({_Metadata.Timestamp}). Drop the downloaded config.");
                                return;
                            }

                            // Same verify, extract and merge path as Initialize; on failure the
                            // active files stay as they were.
                            if (!LoadAppConfig(DownloadedConfigPath, out AppConfig appConfig))
                            {
                                RegisterOneTimeUpdate();
                                _Logger.Error("ProgressChanged: Failed to load AppConfigSettings.cab");
                                return;
                            }

                            // Checksum and timestamp are updated only after a successful load,
                            // just before SaveAppConfig persists them.
                            _Metadata.Checksum = checksum;
                            _Metadata.Timestamp = downloadedConfigTimestamp.ToString();
                            SaveAppConfig(appConfig);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The transfer is cancelled so it stops reporting after a load or save
                        // failure.
                        RegisterOneTimeUpdate();
                        _Logger.Error($"{nameof(ProgressChanged)}: Failed to load or save {CAB_FILE_NAME} {ex}");
                        transfer.Cancel();
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles every expired event without checking its id, so the regular and the one-time
        /// event both start a download.
        /// </summary>
        private static void Scheduler_AutoUpdate(object sender, SchedulerEventArgs args)
        {
            // The download is not awaited here; the continuation only logs and schedules a retry.
            StartDownloadAsync(CancellationToken.None, _AutoUpdateProgressChangedHandler).ContinueWith(task =>
            {
                // IsFaulted is tested first so Result is not read from a faulted task; a false
                // result also queues a retry.
                if (task.IsFaulted || !task.Result)
                {
                    RegisterOneTimeUpdate();
                    _Logger.Warn($"{nameof(Scheduler_AutoUpdate)} Failed to update configurations {task.Exception}");
                }
                else if (task.IsCompleted)
                {
                    _Logger.Info($"{nameof(Scheduler_AutoUpdate)} Successfully update configurations automatically");
                }
            });
        }

        /// <summary>
        /// Register one time update to update configurations at next day if any error occurs in current download attempt.
        /// </summary>
        private static void RegisterOneTimeUpdate()
        {
            // Before SetupAutoUpdate has created the scheduler, a failure queues no retry.
            if (_Scheduler == null)
            {
                return;
            }

            // At most one pending one-time event exists, so repeated failures within a day share a
            // single retry.
            if (!_Scheduler.GetEvents(_AppId).Any(e => e.EventID == (EventID)ONE_TIME_UPDATE_EVENT_ID))
            {
                // Scheduled 24 hours from now, for example a failure at 14:00 retries at 14:00 the
                // next day.
                _Scheduler.RegisterOneTimeEvent(_AppId, (EventID)ONE_TIME_UPDATE_EVENT_ID, DateTime.Now.AddDays(1));
            }
        }

        /// <summary>
        /// The whole file is hashed through the reader's underlying stream.
        /// </summary>
        private static string GetSha2HashString(string path)
        {
            string hashString = "";

            using (StreamReader r = new StreamReader(path))
            {
                using (var sha2 = new SHA256Cng())
                {
                    // Dashes are removed, so bytes AB and 01 give "AB01"; a SHA-256 hash always
                    // gives 64 hex characters.
                    hashString = BitConverter.ToString(sha2.ComputeHash(r.BaseStream)).Replace("-", "");
                }
            }

            return hashString;
        }
    }
}
