/*
 * Stores one metadata record per profile as an XML file named after the profile GUID under <plugin
 * data>/Metadata/Params, and keeps the records in a GUID-keyed in-memory cache. Initialize must
 * create the folder before any save can write there. A save writes the file first and caches the
 * record only if that write succeeds; a read uses the cache and falls back to the file. Each cache
 * change happens under _LockObj.
 */
using Torritix.Obviria.Logger;
using LorveVan;
using RalveZa.Plugin.AppPerformance.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{
    /// <summary>
    /// The class that implement <seealso cref="IProfileMetadataStore"/> interface.
    /// </summary>
    internal sealed class ProfileMetadataStore : IProfileMetadataStore
    {
        /// <summary>
        /// Cache of loaded or saved records; a failed file read can leave a null value stored under
        /// a GUID.
        /// </summary>
        private readonly Dictionary<Guid, ProfileMetadata> _GuidMetadataMap;

        private readonly string _ParamsStoreDirectoryPath;

        private static readonly ILog  _Logger = LogManager.GetLogger(typeof(ProfileMetadataStore));
        private static readonly IPathValidator _PathValidator = new PathValidator();

        private const string METADATA_DIRECTORY       = "Metadata";
        private const string SCORE_PARAM_DIRECTORY    = "Params";
        public  const int    NUMBER_OF_SCORE_RUN      = 3;

        private readonly Object _LockObj = new Object();

        /// <summary>
        /// Gets the single instance of this <see cref="IProfileMetadataStore" />.
        /// </summary>
        /// <returns>Instance of this <see cref="IProfileMetadataStore" /></returns>
        [ExcludeFromCodeCoverage]
        public static IProfileMetadataStore Instance => _Instance.Value;

        /// <summary>
        /// Holds the Singleton Instance of the <see cref="IProfileMetadataStore" />.
        /// </summary>
        private static Lazy<IProfileMetadataStore> _Instance { get; } =
            new Lazy<IProfileMetadataStore>(() => new ProfileMetadataStore());

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileMetadataStore"/> class.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private ProfileMetadataStore() : this(Utility.ApplicationData.PluginDataFolder)
        {
        }

        internal ProfileMetadataStore(string pluginDataFolder)
        {
            // For a data folder "D" this gives D/Metadata/Params.
            _ParamsStoreDirectoryPath   = Path.Combine(pluginDataFolder, METADATA_DIRECTORY, SCORE_PARAM_DIRECTORY);
            _GuidMetadataMap            = new Dictionary<Guid, ProfileMetadata>();
        }

        public void Initialize()
        {
            try
            {
                Directory.CreateDirectory(_ParamsStoreDirectoryPath);
            }
            catch 
            {
                _Logger.Error("Failed to create profile metadata parameters folder");
                // The error is logged and rethrown, so the caller sees initialization fail.
                throw;
            }
        }

        public bool SaveMetadata(ProfileMetadata metadata)
        {
            // An empty GUID is rejected before any path is built.
            if (metadata.ProfileGuid == Guid.Empty)
            {
                return false;
            }

            string filePath = GetParamFilePath(metadata.ProfileGuid);
            lock (_LockObj)
            {
                if (!SerializeToFile(filePath, metadata))
                {
                    return false;
                }

                // The cache is updated only after the file write succeeds, so cache and disk agree
                // on success.
                _GuidMetadataMap[metadata.ProfileGuid] = metadata;

                return true;
            }
        }

        public bool DeleteMetadataByGuid(Guid profileGuid)
        {
            if (profileGuid == Guid.Empty)
            {
                return false;
            }

            var filePath = GetParamFilePath(profileGuid);

            // A missing or invalid file counts as success, since there is nothing left to delete.
            if(!_PathValidator.ValidateExistedFilePath(filePath, out string fullFilePath, true))
            {
                _Logger.Warn($"DeleteMetadataByGuid: File {filePath} is not valid");
                return true;
            }

            try
            {
                // The cache entry is removed before the file; if the delete throws, the entry is
                // already gone and false is returned.
                lock (_LockObj)
                {
                    _GuidMetadataMap.Remove(profileGuid);
                    File.Delete(fullFilePath);
                }
            }
            catch (Exception e)
            {
                _Logger.Error("DeleteMetadataByGuid: Failed to delete score param file " + filePath, e);
                return false;
            }

            return true;
        }

        public ProfileMetadata GetMetadataByGuid(Guid profileGuid)
        {
            lock (_LockObj)
            {
                // A cached entry is returned even when its value is null, so a failed load is not
                // retried.
                if (_GuidMetadataMap.ContainsKey(profileGuid))
                {
                    return _GuidMetadataMap[profileGuid];
                }
            }

            var filePath = GetParamFilePath(profileGuid);

            if (!_PathValidator.ValidateExistedFilePath(filePath, out string fullFilePath, true))
            {
                _Logger.Warn($"GetMetadataByGuid: File {filePath} is not valid");
                return null;
            }

            // The lock is released during validation and retaken here, so two callers can both
            // load the file; the last assignment stays in the cache.
            lock (_LockObj)
            {
                return _GuidMetadataMap[profileGuid] = DeserializeFromFile<ProfileMetadata>(filePath);
            }
        }

        //work with file paths
        internal string GetParamFilePath(Guid profileGuid)
        {
            var rootPath = "";
            var filename = $"{profileGuid}.xml";
            // "{guid}.xml" is never rooted, so the path is always built under the params folder.
            if (!Path.IsPathRooted(filename))
            {
                rootPath = Path.Combine(_ParamsStoreDirectoryPath, filename);
            }
            return rootPath;
        }

        private bool SerializeToFile<T>(string path, T obj)
        {
            if(!_PathValidator.ValidatePath(path, out string fullPath, true))
            {
                _Logger.Warn($"SerializeToFile: File {path} is not valid");
                return false;
            }

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                // StreamWriter truncates an existing file, so each save fully replaces the
                // previous record.
                using (StreamWriter sw = new StreamWriter(fullPath))
                {
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    // An empty prefix and namespace mapping stops the serializer from emitting its
                    // default xsi/xsd namespace declarations on the root element.
                    ns.Add(string.Empty, string.Empty);
                    serializer.Serialize(sw, obj, ns);
                }
            }
            catch (Exception e)
            {
                _Logger.Error("SerializeToFile: Failed to serialize score param to file " + path, e);
                return false;
            }
            return true;
        }

        private T DeserializeFromFile<T>(string path)
        {
            if(!_PathValidator.ValidateExistedFilePath(path, out string fullPath, true))
            {
                _Logger.Warn($"DeserializeFromFile: File {path} is not valid");
                return default(T);
            }

            try
            {
                var deserializer = new XmlSerializer(typeof(T));

                XmlReaderSettings settings = new XmlReaderSettings();
                // Schema validation is enabled; with no validation handler attached, validation
                // errors are raised as exceptions and end in the catch below.
                settings.ValidationType = ValidationType.Schema;
                settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema;
                settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessSchemaLocation;
                settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
                using (var reader = XmlReader.Create(fullPath, settings))
                {
                    return (T)deserializer.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                _Logger.Error("DeserializeFromFile: Failed to deserialize score param from file " + path, e);
                // Read failures give default(T), which for ProfileMetadata is null.
                return default(T);
            }
        }
    }
}
