using Torritix.Obviria.Logger;
using LorveVan;
using RalveZa.Plugin.AppPerformance.DynamicLearning;
using RalveZa.Plugin.AppPerformance.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;

namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{
    /// <summary>
    /// Pure profile and policy store operation
    /// </summary>
    /// <remarks>Access the member Instance to get singleton instance.</remarks>
    internal sealed class ProfileStore : IProfileStore
    {
        #region CONST

        private const string DPX_EXTENSION = ".dpx";
        private const string DPZ_EXTENSION = ".dpz";

        #endregion CONST

        #region READONLY

        private readonly string STATIC_PROFILE_DIRECTORY_PATH;
        private readonly string DYNAMIC_PROFILE_DIRECTORY_PATH;
        private readonly string SNAPSHOT_PROFILE_DIRECTORY_PATH;
        private readonly string POLICY_DIRECTORY_PATH;

        private readonly IDynamicLearningAgent _DynamicLearningAgent;
        private readonly IProfileMetadataStore _ProfileMetadataStore;

        // Track all loaded profiles with Guid to get
        private readonly Dictionary<Guid, Profile> _GuidProfileMap;

        // Track all profiles with target process names
        private readonly Dictionary<string, HashSet<Profile>> _ProcessNameProfilesMap;

        // Track all policies with GUID to get
        private readonly Dictionary<Guid, Policy> _GuidPolicyMap;

        // Whether supports profile based optimization
        private readonly bool _IsProfileBasedOptimizationSupported;

        private readonly string _PluginDataFolder;
        private readonly string _PluginTempDataFolder;

        #endregion READONLY

        #region EVENTS

        /// <summary>
        /// Event to notify profile is deleted
        /// </summary>
        public event ProfileDeletedHandler ProfileDeletedEventHandler;

        #endregion EVENTS

        #region PRIVATE_PROPERTIES

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ProfileStore));
        private static readonly IPathValidator _PathValidator = new PathValidator();
        private readonly IDpxFile _DpxFile = new DpxFile();

        #pragma warning disable S1144
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        private static Lazy<IProfileStore> Lazy { get; } = new Lazy<IProfileStore>(() => new ProfileStore());
        #pragma warning restore S1144

        #endregion PRIVATE_PROPERTIES

        #region PUBLIC_PROPERTIES

        /// <summary>
        /// The singleton instance of ProfileStore
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public static IProfileStore Instance
        {
            get
            {
                return Lazy.Value;
            }
        }

        #endregion PUBLIC_PROPERTIES

        #region CONSTRUCTOR

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileStore"/> class
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        private ProfileStore()
            : this(
                  ProfileMetadataStore.Instance,
                  DynamicLearningAgent.Instance,
                  Utility.ApplicationData.PluginDataFolder,
                  Utility.ApplicationData.PluginTempDataFolder)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileStore"/> class
        /// </summary>
        /// <param name="profileMetadataStore">profile metadata store to inject</param>
        /// <param name="dynamicLearningAgent">Dynamic learning agent to inject</param>
        /// <param name="pluginDataFolder">plugin data folder, typically C:\ProgramData\Torritix\Torritix Optimizer\AppPerformance</param>
        /// <param name="pluginTempDataFolder">plugin temp data folder, typically C:\ProgramData\Torritix\Torritix Optimizer\AppPerformance\Temp</param>
        /// <param name="isProfileBasedOptimizationSupported">profile based optimization support, for UT</param>
        internal ProfileStore(
            IProfileMetadataStore profileMetadataStore,
            IDynamicLearningAgent dynamicLearningAgent,
            string pluginDataFolder,
            string pluginTempDataFolder,
            bool? isProfileBasedOptimizationSupported = null)
        {
            _ProfileMetadataStore = profileMetadataStore;
            _DynamicLearningAgent = dynamicLearningAgent;
            _GuidProfileMap = new Dictionary<Guid, Profile>();
            _ProcessNameProfilesMap = new Dictionary<string, HashSet<Profile>>(StringComparer.OrdinalIgnoreCase);
            _GuidPolicyMap = new Dictionary<Guid, Policy>();

            _PluginDataFolder = pluginDataFolder;
            _PluginTempDataFolder = pluginTempDataFolder;
            _IsProfileBasedOptimizationSupported = isProfileBasedOptimizationSupported ?? FeatureSupport.IsProfileBasedOptimizationSupported();

            STATIC_PROFILE_DIRECTORY_PATH = Path.Combine(_PluginDataFolder, "Profiles", "Static");
            DYNAMIC_PROFILE_DIRECTORY_PATH = Path.Combine(_PluginDataFolder, "Profiles", "Dynamic");
            SNAPSHOT_PROFILE_DIRECTORY_PATH = Path.Combine(_PluginDataFolder, "Profiles", "Snapshot");
            POLICY_DIRECTORY_PATH = Path.Combine(_PluginDataFolder, "Policies");
        }

        #endregion CONSTRUCTOR

        #region FUNCTION

        /// <summary>
        /// Initialize profile and policy store
        /// </summary>
        public void Initialize()
        {
            try
            {
                // Create profile and policy folders if they don't existed
                Directory.CreateDirectory(STATIC_PROFILE_DIRECTORY_PATH);
                Directory.CreateDirectory(DYNAMIC_PROFILE_DIRECTORY_PATH);
                Directory.CreateDirectory(SNAPSHOT_PROFILE_DIRECTORY_PATH);
                Directory.CreateDirectory(POLICY_DIRECTORY_PATH);

                // Create temporary folder for profile and policy import
                if (!string.IsNullOrEmpty(_PluginTempDataFolder) && !Directory.Exists(_PluginTempDataFolder))
                {
                    Directory.CreateDirectory(_PluginTempDataFolder);
                }
            }
            catch
            {
                _Logger.Error("Failed to create profiles folder");
                throw;
            }

            // Load policies first, then reference policy in profile.
            LoadPolicies();

            if (_IsProfileBasedOptimizationSupported)
            {
                LoadProfiles(ProfileType.Static);
            }

            LoadProfiles(ProfileType.Dynamic);
            LoadProfiles(ProfileType.Snapshot);
        }

        /// <summary>
        /// Import dynamic profile from dpz format file
        /// </summary>
        /// <param name="file">file to import</param>
        /// <returns>succeed to load profile or not</returns>
        public Profile ImportProfile(string file)
        {
            if (!_PathValidator.ValidateExistedFilePath(file, out var validatedFile, false))
            {
                _Logger.Error($"ImportProfile: File doesn't exist {file}");
                return null;
            }

            if (!file.EndsWith(DPZ_EXTENSION))
            {
                _Logger.Error($"ImportProfile: File isn't in .dpz format {file}");
                return null;
            }

            try
            {
                // Extract the content of the dpz file to the temporary folder
                var profileFilePath = string.Empty;
                var policyFilePaths = new List<string>();

                using (var archive = ZipFile.OpenRead(validatedFile))
                {
                    foreach (var entry in archive.Entries)
                    {
                        string entryPath = Path.GetFullPath(entry.FullName);
                        if (entryPath.EndsWith(DPX_EXTENSION))
                        {
                            if (Path.GetFileName(entryPath).ToLower().StartsWith("profile-"))
                            {
                                // CodeQL [SM0183] The path file is validated when load the profile file, please refer to ParseProfileFile()
                                profileFilePath = _PluginTempDataFolder + "\\" + Path.GetFileName(entryPath);
                                entry.ExtractToFile(profileFilePath, true);
                            }
                            else if (Path.GetFileName(entryPath).ToLower().StartsWith("policy-"))
                            {
                                // CodeQL [SM01900] The temporary path file has a constant prefix "Policy-"
                                string policyFilePath = _PluginTempDataFolder + "\\" + Path.GetFileName(entryPath);
                                entry.ExtractToFile(policyFilePath, true);
                                policyFilePaths.Add(policyFilePath); // CodeQL [SM01860] The temporary path file has a constant prefix "Policy-"
                            }
                        }
                    }
                }

                if (string.IsNullOrEmpty(profileFilePath))
                {
                    _Logger.Error("ImportProfile: Failed to import profile from path " + file);
                    return null;
                }

                // Check whether another profile with the same name is being generated.
                // If yes, import canceld to avoid a race condition that "Replace an existing profile" function may not work as expected.
                var profile = ParseProfileFile(profileFilePath);
                if (_DynamicLearningAgent.IsApplicationInLearningList(profile.Name, out _))
                {
                    _Logger.Error($"ImportProfile: Duplicate profile name: {profile.Name}. It's already in the application learning list.");
                    return null;
                }

                // Load policies from temporary folder first, then reference policy in profile.
                foreach (string policyFilePath in policyFilePaths)
                {
                    var policy = LoadPolicy(policyFilePath, overwrite: false);
                    if (policy == null)
                    {
                        _Logger.Error($"ImportProfile: Failed to import policy from file {policyFilePath}");
                    }
                    else
                    {
                        policy.Imported = true;
                        if (!SavePolicy(policy))
                        {
                            _Logger.Error($"{nameof(ImportProfile)}: Failed to save policy {policy.Guid}");
                        }
                    }
                }

                // Load the dedicated profile in the temporary folder
                profile = LoadProfile(profileFilePath, ProfileType.Dynamic, overwrite: false);
                if (profile == null)
                {
                    _Logger.Error("ImportProfile: Failed to import profile from file " + profileFilePath);
                    return null;
                }

                // Mark the imported profile, nor do we want to modify the import time or version. There could be some upgrading path if introducing new version
                profile.Imported = true;
                if (!SaveProfile(profile))
                {
                    DeleteProfile(profile);
                    _Logger.Error($"{nameof(ImportProfile)}: Failed to save profile {profile.Guid}");
                    return null;
                }

                return profile;
            }
            catch (Exception e)
            {
                _Logger.Error("ImportProfile: Failed to import profile from file " + file, e);
                return null;
            }
        }

        /// <summary>
        /// Export dynamic profile to dpz format file
        /// </summary>
        /// <param name="profileGuid">profile GUID to export</param>
        /// <returns>The path to the exported profile .dpz file if it was successfully exported. Otherwise null.</returns>
        public string ExportProfile(Guid profileGuid)
        {
            if (profileGuid == Guid.Empty)
            {
                _Logger.Error("ExportProfile: Profile GUID is empty");
                return null;
            }

            if (!_GuidProfileMap.ContainsKey(profileGuid))
            {
                _Logger.Error($"{nameof(ExportProfile)}: Profile doesn't exist {profileGuid}");
                return null;
            }

            var profile = _GuidProfileMap[profileGuid];
            if (profile?.Type != ProfileType.Dynamic)
            {
                _Logger.Error($"{nameof(ExportProfile)}: Cannot export non-dynamic profile {profile?.Guid}");
                return null;
            }

            if (!SaveProfile(profile))
            {
                _Logger.Error($"{nameof(ExportProfile)}: Failed to save and export the latest profile {profile.Guid}");
                return null;
            }

            string path = Path.Combine(Utility.ApplicationData.PluginExportedFolder, profileGuid.ToString() + DPZ_EXTENSION);
            try
            {
                if (!Directory.Exists(Utility.ApplicationData.PluginExportedFolder))
                {
                    Directory.CreateDirectory(Utility.ApplicationData.PluginExportedFolder);
                }

                if (!_PathValidator.ValidatePath(path, out var validatedPath, true))
                {
                    _Logger.Error("ExportProfile: Invalid dpz or not existed path " + path);
                    return null;
                }

                using (var zipStream = new MemoryStream())
                {
                    using (var archive = new ZipArchive(zipStream, ZipArchiveMode.Create, true))
                    {
                        // Save the profile file
                        using (var dpxEntry = archive.CreateEntry(GetProfileFileName(profile)).Open())
                        {
                            using (var w = new BinaryWriter(dpxEntry))
                            {
                                string profilePath = GetProfilePath(profile);
                                if (!_PathValidator.ValidateExistedFilePath(profilePath, out string validatedProfile, true))
                                {
                                    _Logger.Error("ExportProfile: Invalid profile or not existed path " + profilePath);
                                    return null;
                                }
                                w.Write(File.ReadAllBytes(validatedProfile));
                            }
                        }

                        // Save the policy file
                        foreach (var policy in profile.Policies)
                        {
                            using (var dpxEntry = archive.CreateEntry(GetPolicyFileName(policy)).Open())
                            {
                                using (var w = new BinaryWriter(dpxEntry))
                                {
                                    string policyPath = GetPolicyPath(policy);
                                    if (!_PathValidator.ValidateExistedFilePath(policyPath, out string validatedPolicy, true))
                                    {
                                        _Logger.Error("ExportProfile: Invalid policy or not existed path " + policyPath);
                                        return null;
                                    }
                                    w.Write(File.ReadAllBytes(validatedPolicy));
                                }
                            }
                        }
                    }

                    using (var fileStream = new FileStream(validatedPath, FileMode.Create))
                    {
                        zipStream.Seek(0, SeekOrigin.Begin);
                        zipStream.CopyTo(fileStream);
                    }
                }

                return validatedPath;
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(ExportProfile)}: Failed to export profile {profile.Guid}", e);
                return null;
            }
        }

        /// <summary>
        /// Set map between process name and dynamic and snapshot profiles
        /// </summary>
        /// <param name="profile">target profile</param>
        private void SetProcessNameProfilesMap(Profile profile)
        {
            string processName = profile?.Process;
            if (string.IsNullOrEmpty(processName))
            {
                return;
            }

            if (!_ProcessNameProfilesMap.ContainsKey(processName))
            {
                _ProcessNameProfilesMap[processName] = new HashSet<Profile>(new ProfileComparer()) { profile };
            }
            else
            {
                _ProcessNameProfilesMap[processName].Remove(profile);
                _ProcessNameProfilesMap[processName].Add(profile);
            }
        }

        /// <summary>
        /// Parse the content in the profile file.
        /// </summary>
        /// <param name="file">The path to the profile file to be parsed</param>
        /// <returns>Profile if it is successfully parsed. Otherwise null.</returns>
        private Profile ParseProfileFile(string file)
        {
            if (!file.ToLower().EndsWith(DPX_EXTENSION))
            {
                _Logger.Info("ParseProfileFile: Skip file " + file + " due to no matched extension .dpx");
                return null;
            }

            if (!_DpxFile.Load(file, out var content))
            {
                _Logger.Error("ParseProfileFile: Failed to load profile " + file);
                return null;
            }

            try
            {
                using (TextReader reader = new StringReader(content))
                {
                    var deserializer = new XmlSerializer(typeof(Profile));
                    var profile = (Profile)deserializer.Deserialize(reader);
                    if (profile.Guid == Guid.Empty)
                    {
                        _Logger.Error("ParseProfileFile: Profile GUID is empty");
                        return null;
                    }

                    return profile;
                }
            }
            catch (Exception e)
            {
                _Logger.Warn("ParseProfileFile: Failed to deserialize profile " + file, e);
                return null;
            }
        }

        /// <summary>
        /// Load profile from file
        /// </summary>
        /// <param name="file">full file name</param>
        /// <param name="type">profile type</param>
        /// <param name="overwrite">whether overwrite the existing profile</param>
        /// <returns>The load profile</returns>
        private Profile LoadProfile(string file, ProfileType type, bool overwrite = true)
        {
            try
            {
                var profile = ParseProfileFile(file);

                if (profile == null)
                {
                    _Logger.Error("LoadProfile: Cannot parse the profile file " + file);
                    return null;
                }

                if (!overwrite && _GuidProfileMap.ContainsKey(profile.Guid))
                {
                    _Logger.Error($"{nameof(LoadProfile)}: Profile already existed - {profile.Guid}");
                    return null;
                }

                // Profile name must be unique to support dynamic profiles broadcasted to CE.
                // AP stores the dynamic profiles with the names in dpx_id_metadata.xml.
                // CE gets and maps the dynamic profile name to ID, where we need to support V1. (mapped internal profile IDs are the same as dynamic profile names)
                // To make sure that CE can grab the requested profile in the V1 case, the dynamic profiles must have unique names.
                foreach (var name in profile.Names)
                {
                    if (string.IsNullOrEmpty(name.Text))
                    {
                        continue;
                    }

                    var duplicateProfile = _GuidProfileMap.Values.FirstOrDefault(
                        (p) => p.Names.Any(
                                (l) => name.Text.Equals(l.Text)) && !p.Guid.Equals(profile.Guid));
                    if (duplicateProfile != null)
                    {
                        _Logger.Error($"{nameof(LoadProfile)}: Duplicate profile name: {name.Text}, lang: {name.Lang} in profile {profile.Guid} with profile {duplicateProfile.Guid}");
                        return null;
                    }
                }

                profile.Type = type;

                foreach (var guid in profile.PolicyGuids)
                {
                    if (!_GuidPolicyMap.ContainsKey(guid))
                    {
                        _Logger.Error($"{nameof(LoadProfile)}: Failed to load child policy {guid} in profile {profile.Guid}");
                        continue;
                    }

                    var policy = _GuidPolicyMap[guid];
                    policy.OwningProfile = profile;
                    profile.Policies.Add(policy);
                }

                if (profile.Version < ConstVariables.PROFILE_SCHEMA_VERSION)
                {
                    _Logger.Warn($"{nameof(LoadProfile)}: The profile version : {profile.Guid} < {ConstVariables.PROFILE_SCHEMA_VERSION}");
                }

                _GuidProfileMap[profile.Guid] = profile;
                SetProcessNameProfilesMap(profile);

                return profile;
            }
            catch (Exception e)
            {
                _Logger.Warn("LoadProfile: Failed to deserialize profile " + file, e);
                return null;
            }
        }

        /// <summary>
        /// Load policy from file
        /// </summary>
        /// <param name="file">full file name</param>
        /// <param name="overwrite">whether overwrite the exisitng policy</param>
        /// <returns>The load policy</returns>
        private Policy LoadPolicy(string file, bool overwrite = true)
        {
            if (!file.ToLower().EndsWith(DPX_EXTENSION))
            {
                _Logger.Info("LoadPolicy: Skip file " + file + " due to no matched extension .dpx");
                return null;
            }

            if (!_DpxFile.Load(file, out var content))
            {
                _Logger.Error("LoadPolicy: Failed to load policy " + file);
                return null;
            }

            try
            {
                using (TextReader reader = new StringReader(content))
                {
                    var deserializer = new XmlSerializer(typeof(Policy));
                    var policy = (Policy)deserializer.Deserialize(reader);

                    if (policy.Guid == Guid.Empty)
                    {
                        _Logger.Error($"{nameof(LoadPolicy)}: Invalid policy GUID - {policy.Guid}");
                        return null;
                    }

                    if (!overwrite && _GuidPolicyMap.ContainsKey(policy.Guid))
                    {
                        _Logger.Error($"{nameof(LoadPolicy)}: Policy already existed - {policy.Guid}");
                        return null;
                    }

                    if (policy.Version < ConstVariables.PROFILE_SCHEMA_VERSION)
                    {
                        _Logger.Warn($"{nameof(LoadPolicy)}: The policy version : {policy.Guid} < {ConstVariables.PROFILE_SCHEMA_VERSION}");
                    }

                    _GuidPolicyMap[policy.Guid] = policy;

                    return policy;
                }
            }
            catch (Exception e)
            {
                _Logger.Warn("LoadPolicy: Failed to deserialize policy " + file, e);
                return null;
            }
        }

        /// <summary>
        /// Load profiles from disk
        /// </summary>
        /// <param name="type">profile type</param>
        private void LoadProfiles(ProfileType type)
        {
            string path = GetProfileDirectory(type);
            try
            {
                foreach (var file in Directory.GetFiles(path))
                {
                    LoadProfile(file, type, overwrite: true);
                }
            }
            catch (Exception e)
            {
                _Logger.Error("LoadProfiles: Failed to get files from " + path, e);
            }
        }

        /// <summary>
        /// Load policies from disk
        /// </summary>
        private void LoadPolicies()
        {
            try
            {
                foreach (var file in Directory.GetFiles(POLICY_DIRECTORY_PATH))
                {
                    LoadPolicy(file, overwrite: true);
                }
            }
            catch (Exception e)
            {
                _Logger.Error("LoadPolicies: Failed to get files from " + POLICY_DIRECTORY_PATH, e);
            }
        }

        /// <summary>
        /// Serialize profile or policy to string
        /// </summary>
        /// <typeparam name="T">target type to serialize</typeparam>
        /// <param name="obj">profile or policy</param>
        /// <returns>serialized XML string - pure text file</returns>
        private string Serialize<T>(T obj)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stringWriter = new StringWriterUtf8())
            {
                var namespaces = new XmlSerializerNamespaces();
                namespaces.Add(string.Empty, string.Empty);
                serializer.Serialize(stringWriter, obj, namespaces);
                return stringWriter.ToString();
            }
        }

        private class StringWriterUtf8 : StringWriter
        {
            public override System.Text.Encoding Encoding => System.Text.Encoding.UTF8;
        }

        /// <summary>
        /// Get the profile path according to its type and GUID
        /// </summary>
        /// <param name="profile">profile</param>
        /// <returns>profile path</returns>
        private string GetProfilePath(Profile profile)
        {
            string directory = GetProfileDirectory(profile.Type);
            return Path.Combine(directory, GetProfileFileName(profile));
        }

        /// <summary>
        /// Get profile directory according to its type
        /// </summary>
        /// <param name="type">profile Type</param>
        /// <returns>profile directory</returns>
        private string GetProfileDirectory(ProfileType type)
        {
            switch (type)
            {
                case ProfileType.Static:
                    return STATIC_PROFILE_DIRECTORY_PATH;

                case ProfileType.Snapshot:
                    return SNAPSHOT_PROFILE_DIRECTORY_PATH;

                default:
                    return DYNAMIC_PROFILE_DIRECTORY_PATH;
            }
        }

        /// <summary>
        /// Get profile file name according to its GUID
        /// </summary>
        /// <param name="profile">profile</param>
        /// <returns>profile file name</returns>
        private string GetProfileFileName(Profile profile)
        {
            return "Profile-" + profile.Guid.ToString() + DPX_EXTENSION;
        }

        /// <summary>
        /// Get policy path according to its GUID
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>policy path</returns>
        private string GetPolicyPath(Policy policy)
        {
            return Path.Combine(POLICY_DIRECTORY_PATH, GetPolicyFileName(policy));
        }

        /// <summary>
        /// Get policy file name according to its GUID
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>policy file name</returns>
        private string GetPolicyFileName(Policy policy)
        {
            return "Policy-" + policy.Guid.ToString() + DPX_EXTENSION;
        }

        /// <summary>
        /// Save profile and associated policies to disk
        /// </summary>
        /// <param name="profile">profile to save</param>
        /// <returns>Succeed or not</returns>
        public bool SaveProfile(Profile profile)
        {
            // Only support to save dynamic or snapshot profile
            if (profile == null || profile.Type == ProfileType.Static)
            {
                _Logger.Error($"{nameof(SaveProfile)}: Cannot save static profile {profile?.Guid}");
                return false;
            }

            // Invalid profile GUID
            if (profile.Guid == Guid.Empty)
            {
                _Logger.Error("SaveProfile: Profile GUID is empty");
                return false;
            }

            if (profile.Type == ProfileType.Dynamic || profile.Type == ProfileType.Snapshot)
            {
                // Profile name must be unique to support dynamic profiles broadcasted to CE.
                // AP stores the dynamic profiles with the names in dpx_id_metadata.xml.
                // CE gets and maps the dynamic profile name to ID, where we need to support V1. (mapped internal profile IDs are the same as dynamic profile names)
                // To make sure that CE can grab the requested profile in the V1 case, the dynamic profiles must have unique names.
                foreach (var name in profile.Names)
                {
                    if (string.IsNullOrEmpty(name.Text))
                    {
                        continue;
                    }

                    var duplicateProfile = _GuidProfileMap.Values.FirstOrDefault(
                        (p) => !p.Guid.Equals(profile.Guid) && p.Names.Any(
                                (l) => name.Text.Equals(l.Text)));

                    if (duplicateProfile != null)
                    {
                        _Logger.Error($"{nameof(SaveProfile)}: Duplicate profile name or the same as another profile's GUID: {name.Text}, lang: {name.Lang} in profile {profile.Guid} with profile {duplicateProfile.Guid}");
                        return false;
                    }
                }

                if (!profile.UtcCreatedDate.HasValue)
                {
                    profile.UtcCreatedDate = DateTime.UtcNow;
                }

                if (!_DpxFile.Save(GetProfilePath(profile), Serialize(profile)))
                {
                    _Logger.Error($"{nameof(SaveProfile)}: Failed to save profile {profile.Guid}");
                    return false;
                }
            }

            _GuidProfileMap[profile.Guid] = profile;
            SetProcessNameProfilesMap(profile);

            foreach (var policy in profile.Policies)
            {
                if (!SavePolicy(policy))
                {
                    _Logger.Error($"{nameof(SaveProfile)}: Failed to save policy {policy?.Guid} in profile {profile.Guid}");
                }
                else
                {
                    policy.OwningProfile = profile;
                }
            }

            return true;
        }

        /// <summary>
        /// Save policy to disk
        /// </summary>
        /// <param name="policy">policy to save</param>
        /// <returns>Succeed or not</returns>
        private bool SavePolicy(Policy policy)
        {
            // Don't save profile and policy from static profile
            if (policy == null || policy.OwningProfile?.Type == ProfileType.Static)
            {
                _Logger.Error($"{nameof(SavePolicy)}: Cannot save policy {policy?.Guid}");
                return false;
            }

            // Invalid policy GUID
            if (policy.Guid == Guid.Empty)
            {
                _Logger.Error("SavePolicy: Policy GUID is empty");
                return false;
            }

            if (!policy.UtcCreatedDate.HasValue)
            {
                policy.UtcCreatedDate = DateTime.UtcNow;
            }

            if (!_DpxFile.Save(GetPolicyPath(policy), Serialize(policy)))
            {
                return false;
            }

            _GuidPolicyMap[policy.Guid] = policy;

            return true;
        }

        /// <summary>
        /// Delete an existing profile
        /// </summary>
        /// <param name="profile">profile to delete</param>
        /// <returns>Succeed or not</returns>
        public bool DeleteProfile(Profile profile)
        {
            // Don't delete profile from static profiles
            if (profile == null || profile.Type == ProfileType.Static)
            {
                _Logger.Warn($"{nameof(DeleteProfile)}: Cannot delete static or null profile {profile?.Guid}");
                return false;
            }

            try
            {
                // Delete associated policies
                foreach (var policyGuid in profile.PolicyGuids)
                {
                    if (_GuidPolicyMap.ContainsKey(policyGuid))
                    {
                        DeletePolicy(_GuidPolicyMap[policyGuid]);
                    }
                }

                _GuidProfileMap.Remove(profile.Guid);

                if (profile.Process != null && _ProcessNameProfilesMap.ContainsKey(profile.Process))
                {
                    if (_ProcessNameProfilesMap[profile.Process].Count <= 1)
                    {
                        _ProcessNameProfilesMap.Remove(profile.Process);
                    }
                    else
                    {
                        _ProcessNameProfilesMap[profile.Process].Remove(profile);
                    }
                }

                // Delete profile metadata
                _ProfileMetadataStore.DeleteMetadataByGuid(profile.Guid);

                // Delete snapshot or dynamic profile file
                if (_PathValidator.ValidateExistedFilePath(
                        Path.Combine(
                            profile.Type == ProfileType.Dynamic ? DYNAMIC_PROFILE_DIRECTORY_PATH : SNAPSHOT_PROFILE_DIRECTORY_PATH,
                            GetProfileFileName(profile)),
                        out var fullPath,
                        true))
                {
                    File.Delete(fullPath);
                }

                if (_PathValidator.ValidateExistedFilePath(Path.Combine(Utility.ApplicationData.PluginExportedFolder, profile.Guid.ToString() + DPZ_EXTENSION), out var dpzFile, true))
                {
                    File.Delete(dpzFile);
                }

                ProfileDeletedEventHandler?.Invoke(profile.Name, profile.Process);
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(DeleteProfile)}: Failed to delete profile {profile.Guid}", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Delete an existing policy
        /// </summary>
        /// <param name="policy">policy to delete</param>
        /// <returns>Succeed or not</returns>
        private bool DeletePolicy(Policy policy)
        {
            // Don't delete policy with null owning profile or static profile
            if (policy?.OwningProfile == null || policy.OwningProfile.Type == ProfileType.Static)
            {
                _Logger.Warn($"{nameof(DeletePolicy)}: Cannot delete policy {policy?.Guid} with null or static owning profile {policy?.OwningProfile?.Guid}");
                return false;
            }

            try
            {
                _GuidPolicyMap.Remove(policy.Guid);

                if (_PathValidator.ValidateExistedFilePath(Path.Combine(POLICY_DIRECTORY_PATH, GetPolicyFileName(policy)), out var fullPath, true))
                {
                    File.Delete(fullPath);
                }
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(DeletePolicy)}: Failed to delete policy {policy.Guid}", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get all profiles
        /// </summary>
        /// <returns>All profiles</returns>
        public List<Profile> GetAllProfiles()
        {
            return _GuidProfileMap.Values.ToList();
        }

        /// <summary>
        /// Get a profile with its GUID
        /// </summary>
        /// <param name="guid">profile GUID</param>
        /// <returns>Profile if the profile is found, otherwise return null</returns>
        public Profile GetProfileByGuid(Guid guid)
        {
            if (!_GuidProfileMap.ContainsKey(guid))
            {
                return null;
            }

            return _GuidProfileMap[guid];
        }

        /// <summary>
        /// Get a profile with its Name
        /// </summary>
        /// <param name="name">profile Name</param>
        /// <returns>Profile if the profile is found, otherwise return null</returns>
        public Profile GetProfileByName(string name)
        {
            // profile.Name will be used in log and UI, use system default.
            return _GuidProfileMap.Values.FirstOrDefault((p) => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Get policy with its GUID
        /// </summary>
        /// <param name="guid">policy GUID</param>
        /// <returns>Policy if the policy is found, otherwise return null</returns>
        public Policy GetPolicyByGuid(Guid guid)
        {
            if (!_GuidPolicyMap.ContainsKey(guid))
            {
                return null;
            }

            return _GuidPolicyMap[guid];
        }

        /// <summary>
        /// Get profiles by process name
        /// </summary>
        /// <param name="processName">target process name</param>
        /// <returns>Profile set matched to target profiles</returns>
        public HashSet<Profile> GetProfilesByProcessName(string processName)
        {
            if (!_ProcessNameProfilesMap.ContainsKey(processName))
            {
                return null;
            }

            return _ProcessNameProfilesMap[processName];
        }

        #endregion FUNCTION
    }
}
