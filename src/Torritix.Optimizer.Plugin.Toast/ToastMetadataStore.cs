using Torritix.Obviria.Configuration;
using Torritix.Obviria.Logger;
using LorveVan;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Torritix.Enterprise.Client.Framework.Plugin.Toast
{
    /// <summary>
    /// This class will enable, disable and query the toasts based on friendly name & app name
    /// </summary>
    public class ToastMetadataStore : IToastMetadataStore
    {
        static private readonly ILog _Logger = LogManager.GetLogger(typeof(ToastMetadataStore));
        static private readonly string _MetadataFullname = ApplicationData.GetLocalPathName("ToastMeta.xml");
        private readonly ToastMetadata _ToastMetadata;

        /// <summary>
        /// Loads the persisted sets once. Every later change updates memory first and then rewrites
        /// the whole file.
        /// </summary>
        public ToastMetadataStore()
        {
            // On first run an empty metadata file is written, so later starts find a file to load.
            if (!File.Exists(_MetadataFullname))
            {
                _ToastMetadata = new ToastMetadata();
                SerializeToFile(_ToastMetadata);
            }
            else
            {
                // A file that fails to read or validate yields null, which is replaced by empty
                // sets. The bad file stays until the next change overwrites it.
                _ToastMetadata = DeserializeFromFile<ToastMetadata>() ?? new ToastMetadata();
            }
        }

        /// <summary>
        /// Serializes the param to xml file once the operation is done
        /// </summary>
        /// <typeparam name="T">ToastMetadata</typeparam>
        /// <param name="obj">ToastMetadata obj</param>
        /// <returns>bool</returns>
        private bool SerializeToFile<T>(T obj)
        {
            // Returns false on any failure. By then the caller has already changed the in-memory
            // sets, and that change is kept.
            bool serialized = false;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                // StreamWriter opened with a path replaces any existing file content.
                using (StreamWriter writer = new StreamWriter(_MetadataFullname))
                {
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    // An empty prefix and namespace keep the xsi and xsd declarations off the root
                    // element.
                    ns.Add(string.Empty, string.Empty);
                    serializer.Serialize(writer, obj, ns);
                    serialized = true;
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"SerializeToFile: Failed to serialize score param to file {_MetadataFullname}", ex);
                return false;
            }

            return serialized;
        }

        /// <summary>
        /// Deserializes the ToastMetadata from xml file
        /// </summary>
        /// <typeparam name="T">ToastMetadata </typeparam>
        /// <returns>T</returns>
        private T DeserializeFromFile<T>()
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(T));
                XmlReaderSettings xrs = new System.Xml.XmlReaderSettings();
                xrs.ValidationType = ValidationType.Schema;
                // With no resolver, external entities and schema locations are not fetched.
                xrs.XmlResolver = null;
                xrs.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema;
                xrs.ValidationFlags |= XmlSchemaValidationFlags.ProcessSchemaLocation;
                xrs.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;

                // No ValidationEventHandler is attached, so a validation error throws and is
                // caught below.
                using (XmlReader reader = XmlReader.Create(_MetadataFullname, xrs))
                {
                    return (T)ser.Deserialize(reader);
                }

            }
            catch (Exception ex)
            {
                _Logger.Error($"DeserializeFromFile: Failed to deserialize score param from file {_MetadataFullname}", ex);
                // For ToastMetadata this is null, which the constructor replaces with empty sets.
                return default(T);
            }
        }

        #region Add/Remove/User

        /// <summary>
        /// Adds friendly name to MetadataStore corresponds to respective app name, once operation is success persists the value to file
        /// </summary>
        /// <param name="friendlyName">FriendlyName</param>
        /// <param name="contractName">ContractName</param>
        /// <returns></returns>
        public bool AddDisabledFriendlyName(string friendlyName, string contractName)
        {
            // The set's Add result is ignored, so a duplicate still rewrites the file and the
            // return value reflects only the write.
            _ToastMetadata.DisabledFriendlyNameHashSet.Add(new FriendlyNameWithMetadata { FriendlyName = friendlyName, ContractName = contractName });

            return SerializeToFile(_ToastMetadata);
        }

        /// <summary>
        /// Adds app name to MetadataStore corresponds to respective friendly name, once operation is success persists the values to file
        /// </summary>
        /// <param name="contractName">string</param>
        /// <returns>bool</returns>
        public bool AddDisabledContractName(string contractName)
        {
            // Short-circuits: a name already present returns false and leaves the file untouched.
            return _ToastMetadata.DisabledContractNameHashSet.Add(contractName) && SerializeToFile(_ToastMetadata);
        }

        /// <summary>
        /// Adds reboot friendly name to MetadataStore, once operation is success persists the value to file
        /// </summary>
        /// <param name="rebootFriendlyName">string</param>
        /// <returns>bool</returns>
        public bool AddRebootToastFriendlyName(string rebootFriendlyName)
        {
            return _ToastMetadata.RebootToastFriendlyNameHashSet.Add(rebootFriendlyName) && SerializeToFile(_ToastMetadata);
        }

        /// <summary>
        /// Gets disabled app name from the Toast param which are persisted in MetadataStore
        /// </summary>
        /// <returns>List<string></returns>
        public List<string> GetDisabledContractName()
        {
            // Returns a new list; editing it does not change the store.
            return _ToastMetadata.DisabledContractNameHashSet.ToList();
        }

        /// <summary>
        /// Gets disabled friendly name from the Toast param which are persisted in MetadataStore
        /// </summary>
        /// <returns>List<string></returns>
        public List<string> GetDisabledFriendlyName()
        {
            return _ToastMetadata.DisabledFriendlyNameHashSet.Select(x => x.FriendlyName).ToList();
        }

        /// <summary>
        /// Gets disabled friendly name list from the Toast param which are persisted in MetadataStore for 
        /// requested contract name
        /// </summary>
        /// <returns>List<string></returns>
        public List<string> GetDisabledFriendlyNameByContractName(string contractName)
        {
            // Invariant, case-insensitive match, so "Updates" and "updates" count as the same
            // contract. A null argument matches entries whose ContractName is null.
            return _ToastMetadata.DisabledFriendlyNameHashSet.Where(x => String.Compare(x.ContractName, contractName, StringComparison.InvariantCultureIgnoreCase) == 0).Select(x => x.FriendlyName).ToList();
        }

        /// <summary>
        /// Gets reboot friendly name from the Toast param which are persisted in MetadataStore
        /// </summary>
        /// <returns>List<string></returns>
        public List<string> GetRebootToastFriendlyName()
        {
            return _ToastMetadata.RebootToastFriendlyNameHashSet.ToList();
        }

        /// <summary>
        /// Check whether friendly name is disabled or not
        /// </summary>
        /// <param name="friendlyName">string</param>
        /// <returns>bool</returns>
        public bool IsDisabledFriendlyNameInHashSet(string friendlyName)
        {
            // The key carries an empty ContractName, so whether it matches depends on how
            // FriendlyNameWithMetadata compares items.
            return _ToastMetadata.DisabledFriendlyNameHashSet.Contains(new FriendlyNameWithMetadata { FriendlyName = friendlyName, ContractName = string.Empty });
        }

        /// <summary>
        /// Checks whether contract name is disabled or not
        /// </summary>
        /// <param name="contractName">string</param>
        /// <returns>bool</returns>
        public bool IsDisabledContractNameInHashSet(string contractName)
        {
            return _ToastMetadata.DisabledContractNameHashSet.Contains(contractName);
        }

        /// <summary>
        /// Checks whether reboot friendly name is stored or not
        /// </summary>
        /// <param name="rebootFriendlyName">string</param>
        /// <returns>bool</returns>
        public bool IsRebootToastFriendlyNameInHashSet(string rebootFriendlyName)
        {
            return _ToastMetadata.RebootToastFriendlyNameHashSet.Contains(rebootFriendlyName);
        }

        /// <summary>
        /// Delete contract name from MetadataStore, once operation is success persists the values to file
        /// </summary>
        /// <param name="contractName">string</param>
        /// <returns>bool</returns>
        public bool RemoveDisabledContractName(string contractName)
        {
            return _ToastMetadata.DisabledContractNameHashSet.Remove(contractName) && SerializeToFile(_ToastMetadata);
        }

        /// <summary>
        /// Delete friendly name from MetadataStore, once operation is success persists the value to file
        /// </summary>
        /// <param name="friendlyName">string</param>
        /// <returns>bool</returns>
        public bool RemoveDisabledFriendlyName(string friendlyName)
        {
            // Uses the same empty-ContractName key as IsDisabledFriendlyNameInHashSet. Returns
            // false when nothing is removed, and then no write happens.
            return _ToastMetadata.DisabledFriendlyNameHashSet.Remove(new FriendlyNameWithMetadata { FriendlyName = friendlyName, ContractName = string.Empty }) && SerializeToFile(_ToastMetadata);
        }

        /// <summary>
        /// Delete friendly name from MetadataStore, once the operation is success persists the value to file
        /// </summary>
        /// <param name="contractName">string</param>
        /// <returns>bool</returns>
        public bool RemoveDisabledFriendlyNamesByContractName(string contractName)
        {
            // ToList takes a snapshot; removing from the set while enumerating it directly would
            // throw InvalidOperationException.
            foreach (var item in _ToastMetadata.DisabledFriendlyNameHashSet.Where(x => string.Compare(x.ContractName, contractName, StringComparison.InvariantCultureIgnoreCase) == 0).ToList())
            {
                _ToastMetadata.DisabledFriendlyNameHashSet.Remove(item);
            }

            // Writes even when no entry matched, so the result reflects only the write.
            return SerializeToFile(_ToastMetadata);
        }

        /// <summary>
        /// Delete reboot friendly name from MetadataStore, once operation is success persists the value to file
        /// </summary>
        /// <param name="rebootFriendlyName">string</param>
        /// <returns>bool</returns>
        public bool RemoveRebootToastFriendlyName(string rebootFriendlyName)
        {
            return _ToastMetadata.RebootToastFriendlyNameHashSet.Remove(rebootFriendlyName) && SerializeToFile(_ToastMetadata);
        }

        #endregion

        #region Clear

        /// <summary>
        /// Clear friendly name list from MetadataStore & updates the file
        /// </summary>
        public void ClearDisabledFriendlyName()
        {
            _ToastMetadata.DisabledFriendlyNameHashSet.Clear();
            // The write result is discarded, so a failed save reaches the caller only through the
            // log.
            SerializeToFile(_ToastMetadata);
        }

        /// <summary>
        /// Clear app name from MetadataStore & updates the file
        /// </summary>
        public void ClearDisabledContractName()
        {
            _ToastMetadata.DisabledContractNameHashSet.Clear();
            SerializeToFile(_ToastMetadata);
        }

        /// <summary>
        /// Clear reboot friendly name from MetadataStore & updates the file
        /// </summary>
        public void ClearRebootFriendlyName()
        {
            _ToastMetadata.RebootToastFriendlyNameHashSet.Clear();
            SerializeToFile(_ToastMetadata);
        }

        #endregion
    }
}
