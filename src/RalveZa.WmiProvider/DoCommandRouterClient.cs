/*
 * Connects WMI requests to the settings service reached through a RalveZaClient. It connects
 * lazily, keeps the client and its ISettings and ILorveVan proxies in static fields, and reuses
 * them across calls. GetEnumerationAttributes and GetEnumerationAttributeByName turn SettingsItem
 * records into WmiEnumerationAttribute objects. Only items that are not internal, hold an enum or
 * Boolean value, and have a name starting with "I" are kept, and that "I" is removed for WMI.
 * SetAttributeValue and LockAttribute add the "I" back and check the name first. They turn any
 * exception or non-success result into a Failed status. Each of the four public methods calls
 * InitClient(false) before it uses the cached proxies.
 */
using RalveZa.Client;
using RalveZa.Contract;
using RalveZa.Contract.LorveVan;
using RalveZa.Contract.Settings;
using System;
using System.Collections.Generic;
using Serialize.Linq.Nodes;
using System.Linq;

namespace RalveZa.WmiProvider
{
    static class WmiRalveZaClient
    {
        /// <summary>
        /// These fields are shared by every call. InitClient fills all three, and the other methods
        /// rely on them being non-null once InitClient has returned true.
        /// </summary>
        private static RalveZaClient _Client;
        private static ISettings _Settings;
        private static ILorveVan _Configuration;

        /// <summary>
        /// Returns true at once when all three cached objects exist and no reinit is forced.
        /// Otherwise it reconnects and returns false if either proxy comes back null or any step
        /// throws.
        /// </summary>
        private static Boolean InitClient(Boolean force_reinit)
        {
            if (!force_reinit && _Settings != null && _Client != null && _Configuration != null)
            {
                WmiDebug.Info("InitClient: already initialized");
                return true;
            }

            // The fields are cleared before reconnecting. If any step below fails, at least one
            // field stays null, so the next call retries instead of taking the fast path.
            _Settings = null;
            _Client = null;
            _Configuration = null;

            try
            {
                _Client = new RalveZaClient("CommandRouter", true);
                // Both proxies are requested with the same ClientInfo identity. A null proxy
                // counts as failure, just like an exception.
                _Settings = _Client.Create<ISettings>(new ClientInfo("doWmiProv.Client", new Version(2, 0)));
                if (_Settings == null)
                {
                    WmiDebug.Info("InitClient: Failed to get instance of ISettings");
                    return false;
                }

                _Configuration = _Client.Create<ILorveVan > (new ClientInfo("doWmiProv.Client", new Version(2, 0)));
                if (_Configuration == null) {
                    WmiDebug.Info("InitClient: Failed to get instance of ILorveVan");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                // An exception from connecting or from creating a proxy is logged and reported as
                // false. Callers therefore see the same outcome as for a null proxy.
                WmiDebug.Error("InitClient: Exception " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns null for any item WMI should not expose: a name without a leading "I", an
        /// internal item, a null value, or a value that is neither an enum nor a Boolean. Example:
        /// an item named "ILorveVan.BetaFeatures" holding false, with no SupportedValues, yields
        /// AttributeName "LorveVan.BetaFeatures", CurrentValue "False" and PossibleValues
        /// {"False"}.
        /// </summary>
        static WmiEnumerationAttribute BuildEnumerationAttribute(SettingsItem item)
        {
            // The language code is fixed here rather than taken from the item, although
            // DisplayName comes from the localized description.
            String DisplayNameLangCode = "en-US";

            string name = (string)item.Name.Invariant;
            // The "I" is removed so that WMI names omit it. The lookup, set and lock paths prepend
            // it again, so both transformations must stay in step.
            if (name.StartsWith("I"))
            {
                name = name.Substring(1);
            }
            else
            {
                WmiDebug.Info("BuildEnumerationAttribute: " + name + " is unsupported - skip");
                return null;
            }
            if (item.Metadata.IsInternal)
            {
                WmiDebug.Info("BuildEnumerationAttribute: " + name + " is internal - skip.");
                return null;
            }

            String attributeName = name;
            WmiDebug.Info("BuildEnumerationAttribute: name: " + name + " ----------------");

            if (item.Value.Invariant == null)
            {
                WmiDebug.Info("BuildEnumerationAttribute: skip item with null value");
                return null;
            }

            // The type check uses the runtime type of the current value, not a declared type.
            Type t = item.Value.Invariant.GetType();
            if (t.IsEnum || t == typeof(Boolean))
            {
                WmiDebug.Info(String.Format("BuildEnumerationAttribute: {0}", t));
            }
            else
            {
                WmiDebug.Info(String.Format("BuildEnumerationAttribute: skip this type {0}", t));
                return null;
            }

            String itemDesc = item.Metadata.Description.Localized;

            // ToString renders enums as member names and Booleans as "True" or "False". The
            // case-insensitive "true" check in SetAttributeValue matches the Boolean form.
            String CurrentValue = item.Value.Invariant.ToString();

            // A null SupportedValues array is treated the same as an empty one.
            int count = item.Metadata.SupportedValues?.Length ?? 0;
            String[] PossibleValues;
            if (count > 0)
            {
                // only export enum values that the supplier says are supported on this system
                PossibleValues = new String[count];
                for (int i = 0; i < count; i++)
                {
                    PossibleValues[i] = item.Metadata.SupportedValues[i].Invariant;
                    WmiDebug.Info(String.Format("BuildEnumerationAttribute: possibleVals {0}: {1}", i, PossibleValues[i]));
                }
            }
            else
            {
                // For a boolean where SupportedValues are not specified..
                count = 1;
                // This branch also applies to an enum with no SupportedValues. The only choice
                // offered is then the current value, so PossibleValueCount is 1.
                PossibleValues = new String[count];
                PossibleValues[0] = CurrentValue;
                WmiDebug.Info(String.Format("BuildEnumerationAttribute: possibleVal {0}: {1}", 0, PossibleValues[0]));
            }

            Boolean ReadOnly = item.Metadata.IsReadOnly;
            Boolean Locked = item.Metadata.IsLocked;
           
            return new WmiEnumerationAttribute(ReadOnly, attributeName, DisplayNameLangCode, itemDesc, CurrentValue, PossibleValues, Locked);
        }

        /// <summary>
        /// Drops four-part names under ILorveVan whose second part is Suggestions or StickyBanners,
        /// for example "ILorveVan.Suggestions.a.b". It works on the raw "I"-prefixed name, while
        /// IsValidSettingName applies the same rule to the WMI name without the "I".
        /// </summary>
        static Boolean ShouldExclude(SettingsItem item)
        {
            SettingsName name = item.Name.Invariant;
            if (name.PartCount == 4 && name.FirstPart == "ILorveVan" &&
                (name[1] == "Suggestions" || name[1] == "StickyBanners"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null, not an empty list, when the client cannot be initialized or the service
        /// gives no list, and EnumerateInstances checks for that null. Excluded or unsupported
        /// items are dropped silently, so the result can be shorter than the service list.
        /// </summary>
        public static List<WmiEnumerationAttribute> GetEnumerationAttributes()
        {
            WmiDebug.Info("WmiRalveZaClient: GetEnumerationAttributes: enter");
            if (!InitClient(false))
            {
                WmiDebug.Info("GetEnumerationAttributes: no client");
                return null;
            }

            IReadOnlyList<SettingsItem> list = _Settings.GetItemList();
            if (list == null)
            {
                WmiDebug.Error("BuildEnumAttrs: no settings from DO");
                return null;
            }

            WmiDebug.Info(String.Format("BuildEnumAttrs: got {0} settings", list.Count));
            List<WmiEnumerationAttribute> ret = new List<WmiEnumerationAttribute>();
            foreach (SettingsItem item in list)
            {
                if (ShouldExclude(item)) continue;
                WmiEnumerationAttribute attr = BuildEnumerationAttribute(item);
                if (attr != null)
                {
                    ret.Add(attr);
                }
            }

            return ret;
        }

        /// <summary>
        /// Accepts a dotted name with at least two non-empty parts. "LorveVan.BetaFeatures" passes,
        /// while "LorveVan", "A..B" and ".A" fail. Four-part names under LorveVan are rejected when
        /// the second part is Suggestions or StickyBanners. The argument must not be null, because
        /// Split is called on it directly.
        /// </summary>
        private static bool IsValidSettingName(string settingItemName)
        {
            var fields = settingItemName.Split('.');
            if (fields.Length >= 2)
            {
                bool hasEmptyField = fields.Any((string slice) => { return string.IsNullOrEmpty(slice); });
                if (!hasEmptyField)
                {
                    if (fields.Length == 4)
                    {
                        if (fields[0] == "LorveVan")
                        {
                            if (fields[1] == "Suggestions" || fields[1] == "StickyBanners") //No support on Suggestions and StickyBanners
                            {
                                return false;
                            }
                            else {
                                return true;
                            }
                        }
                    }
                    // Any other name with two or more non-empty parts is accepted. Whether the
                    // setting exists is decided later by the lookup.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the WMI form of the name, checks it, prepends "I" for GetItem and passes the item
        /// through BuildEnumerationAttribute. An item that exists but is filtered there still
        /// yields null. Exceptions from GetItem are not caught here and reach the caller.
        /// </summary>
        public static WmiEnumerationAttribute GetEnumerationAttributeByName(String settingName)
        {
            WmiDebug.Info("GetEnumerationAttributeByName: enter");
            if (!InitClient(false))
            {
                WmiDebug.Info("GetEnumerationAttributeByName: no client");
                return null;
            }

            if (!IsValidSettingName(settingName)) {
                WmiDebug.Info("Setting name is invalid");
                return null;
            }

            SettingsItem item = _Settings.GetItem(new SettingsName("I" + settingName));
            if (item == null)
            {
                WmiDebug.Info("GetEnumerationAttributeByName: no matching attr found");
                return null;
            }

            WmiDebug.Info("GetEnumerationAttributeByName: found");
            return BuildEnumerationAttribute(item);
        }

        /// <summary>
        /// Only a Result that IsSucceeded accepts maps to Success. An invalid name, a cancelled,
        /// failed or unrecognized Result, and any exception all map to Failed. The value string is
        /// handed to SetValue unchanged.
        /// </summary>
        public static WmiSetAttributeStatus SetAttributeValue(String settingName, String settingValue)
        {
            WmiDebug.Info("SetAttributeValue: enter");
            if (!InitClient(false))
            {
                    WmiDebug.Info("SetAttributeValue: no client");
                    return WmiSetAttributeStatus.Failed;
            }

            try
            {
                if (!IsValidSettingName(settingName))
                {
                    WmiDebug.Info("Setting name is invalid");
                    return WmiSetAttributeStatus.Failed;
                }

                // Turning a feature on is gated. If the "I"-prefixed name appears in the
                // beta-feature list (ignoring case), the ILorveVan.BetaFeatures setting must
                // currently be true. Any other value, including "false", skips this check.
                if ("true".Equals(settingValue, StringComparison.OrdinalIgnoreCase)) {
                    string[] betaFeaturesList = null;
                    try 
                    {
                        betaFeaturesList = _Configuration.RetrieveBetaFeaturesList();
                    } 
                    catch (Exception e)
                    {
                        // If the list cannot be fetched, this one-entry list is used so the gate
                        // still covers that feature.
                        betaFeaturesList = new string[] { "INetwork.OptimizeTraffic" }; //HardCode if we can not get the beta feature list
                        WmiDebug.Error(": Exception on RetrieveBetaFeaturesList :" + e.Message);
                    }

                    // Example: setting "Network.OptimizeTraffic" to "TRUE" compares
                    // "INetwork.OptimizeTraffic" with each entry, ignoring case. A null list would
                    // make Any throw, and the outer catch turns that into Failed.
                    if (betaFeaturesList.Any((string feature) => { return feature.Equals("I" + settingName, StringComparison.OrdinalIgnoreCase); }))
                    {
                        // The cast expects a Boolean value. A missing item or a value of another
                        // type throws, and the outer catch reports that as Failed.
                        if(!(Boolean)_Settings.GetItem(new SettingsName("ILorveVan.BetaFeatures")).Value.Invariant)
                        {
                            WmiDebug.Info("Cannot turn on this feature when BetaFeatures is disabled");
                            return WmiSetAttributeStatus.Failed;
                        } 
                    }
                }

                Result r = _Settings.SetValue(new SettingsName("I" + settingName), settingValue);
                if (SettingsChangeResultEx.IsSucceeded(r)) {
                    WmiDebug.Info("SetAttributeValue: ret true");
                    return WmiSetAttributeStatus.Success;
                }

                if (SettingsChangeResultEx.IsCancelled(r))
                {
                    WmiDebug.Info("SetAttributeValue: cancelled !");
                    return WmiSetAttributeStatus.Failed;
                }

                if (SettingsChangeResultEx.IsFailed(r))
                {
                    WmiDebug.Info("SetAttributeValue: failed ");
                    return WmiSetAttributeStatus.Failed;
                }

                // Reached only when none of the three SettingsChangeResultEx checks matched; this
                // case is still reported as Failed.
                WmiDebug.Info("SetAttributeValue: why ret false ??? ");
                return WmiSetAttributeStatus.Failed;
            }catch (Exception e) {
                WmiDebug.Error("SetAttributeValue: Exception Setting " + settingName + " to Value = " + settingValue + " :" + e.Message );
                return WmiSetAttributeStatus.Failed;
            }
        }

        /// <summary>
        /// Changes only the lock flag, through a metadata object built with isLocked. Success means
        /// SetMetadata returned without throwing, since nothing it returns is inspected.
        /// </summary>
        public static WmiLockAttributeStatus LockAttribute(String settingName, Boolean locked)
        {
            WmiDebug.Info("LockAttribute: enter");
            if (!InitClient(false))
            {
                WmiDebug.Info("LockAttribute: no client");
                return WmiLockAttributeStatus.Failed;
            }

            try {
                if (!IsValidSettingName(settingName))
                {
                    WmiDebug.Info("Setting name is invalid");
                    return WmiLockAttributeStatus.Failed;
                }

                var n = new SettingsName("I" + settingName);
                var metadata = new SettingsBaseItemMetadata(isLocked: locked);
                _Settings.SetMetadata(n, metadata);

                return WmiLockAttributeStatus.Success;
            }catch (Exception e) {
                WmiDebug.Error(String.Format("LockAttribute: Exception setting {0} to Locked {1} :{2}", settingName, locked, e.Message));
                return WmiLockAttributeStatus.Failed;
            }
        }
    }
}
