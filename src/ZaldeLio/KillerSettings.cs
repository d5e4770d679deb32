/*
 * Keeps client-side display settings in the service's configuration store, read and written
 * through BWCServiceController. The constructor's flag picks the mode: when cached, Initialize
 * reads every attribute once into the fields, falling back to built-in defaults when a read fails,
 * and getters then return those fields; when not cached, each getter reads the store on every
 * call. Setters write both the field and the store in either mode, so a cached instance stays in
 * step with its own writes. Per-network display counts sit in a dictionary keyed by a prefix plus
 * the network name and are loaded on first lookup rather than in Initialize.
 */
using MibeNo;
using System.Collections.Generic;

namespace ZaldeLio
{
    /// <summary>
    /// Class to implement IKillerSettings
    /// </summary>
    internal class KillerSettings : IKillerSettings
    {
        /// <summary>
        /// Chooses between snapshot reads and live store reads; only the constructor assigns it,
        /// and setters behave the same whatever its value.
        /// </summary>
        private bool _bCached = true;

        #region Configuration Values and Defaults

        /// <summary>
        /// Each const string is the attribute name used in the configuration store, and the field
        /// beside it holds the value returned when the instance is cached.
        /// </summary>
        private const string _strDomainNoRulePinned = "DomainNoRulePinned";
        private bool _bDomainNoRulePinned = false;   // Not cached by default (not available to be cached)

        private const string _strShowAllApplicationsDomains = "ShowAllApplicationsDomains";
        private bool _bShowAllApplicationsDomains = false;   // Not cached by default (not available to be cached)

        private const string _strSortAscending = "SortAscending";
        private bool _bSortAscending = true;   // Cached by default

        private const string _strSortColumnNumber = "SortColumnNumber";
        /// <summary>
        /// Initialize passes this field's current value as its own fallback, so 3 is the sort
        /// column both before and after a failed read in cached mode.
        /// </summary>
        private int _iSortColumnNumber = 3;  // Cached by default

        private const string _strDisplayItemLifeTimeCleanupDelay = "DisplayItemLifeTimeCleanupDelay";
        /// <summary>
        /// The same 60 is the fallback in Initialize and in the uncached getter, so both modes
        /// agree when the store has no value.
        /// </summary>
        private const int _iDisplayItemLifeTimeCleanupDelay_DefaultValue = 60;
        private int _iDisplayItemLifeTimeCleanupDelay = _iDisplayItemLifeTimeCleanupDelay_DefaultValue;   // Cached by default

        private const string _strMaxNumberTimesToDisplayUserNeedsBandwidthValues = "MaxNumberTimesToDisplayUserNeedsBandwidthValues";
        private const int _iMaxNumberTimesToDisplayUserNeedsBandwidthValues_DefaultValue = 5;
        private int _iMaxNumberTimesToDisplayUserNeedsBandwidthValues = _iMaxNumberTimesToDisplayUserNeedsBandwidthValues_DefaultValue;   // Cached by default

        // Cached by default
        private Dictionary<string, int> _dictionaryNumberTimesDisplayedUserNeedsBandwidthValuesForANetwork = new Dictionary<string, int>();
        /// <summary>
        /// Dictionary keys and store attribute names are this prefix joined to the network name; a
        /// network named "Home" gives "NumberTimesDisplayedUserNeedsBandwidthValues_Home".
        /// </summary>
        private const string _NumberTimesDisplayedUserNeedsBandwidthValuesNetworkPrefix = "NumberTimesDisplayedUserNeedsBandwidthValues_";
        private const int _NumberTimesDisplayedUserNeedsBandwidthValues_DefaultValue = 0;

        private const string _strNumberTimesDisplayedMultiInterfaceNotificationOnEnable = "NumberTimesDisplayedMultiInterfaceNotificationOnEnable";
        private const int _iNumberTimesDisplayedMultiInterfaceNotificationOnEnable_DefaultValue = 0;
        private int _iNumberTimesDisplayedMultiInterfaceNotificationOnEnable = _iNumberTimesDisplayedMultiInterfaceNotificationOnEnable_DefaultValue;   // Not cached by default (not available to be cached)

        private const string _strNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange = "NumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange";
        private const int _iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange_DefaultValue = 0;
        private int _iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange = _iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange_DefaultValue;   // Not cached by default (not available to be cached)

        private const string _strProcessesPrefixedWithOther = "ProcessesPrefixedWithOther";
        private const bool _bProcessesPrefixedWithOther_DefaultValue = false;
        private bool _bProcessesPrefixedWithOther = _bProcessesPrefixedWithOther_DefaultValue;   // Not cached by default (cannot be set)

        private const string _strAutomaticPriorityMapping = "AutomaticPriorityMapping";
        private const bool _bAutomaticPriorityMapping_DefaultValue = true;
        private bool _bAutomaticPriorityMapping = _bAutomaticPriorityMapping_DefaultValue;   // Cached by default

        private const string _strBrowserProcessesList_Config = "BrowserProcessesList";
        /// <summary>
        /// Held and returned as one comma-separated string; this class never splits or validates
        /// it.
        /// </summary>
        private const string _strBrowserProcessesList_DefaultValue = "chrome.exe,iexplore.exe,microsoftedge.exe,microsoftedgecp.exe,firefox.exe,safari.exe,opera.exe";
        private string _strBrowserProcessesList = _strBrowserProcessesList_DefaultValue;   // Cached by default

        #endregion

        /// <summary>
        /// Returns the stored bool, or bDefault when BWCServiceController reports the read failed.
        /// </summary>
        private bool GetConfigurationAttribute(string strAttributeName, bool bDefault)
        {
            bool bReturn = bDefault;

            // The out argument is overwritten by the callee whatever the result, so the default
            // assigned above does not survive a failed read by itself.
            if (!BWCServiceController.GetConfigurationAttribute(strAttributeName, out bReturn, true))
            {
                // Restores the default after a failed read, since the out value may be anything
                // the callee chose to write.
                bReturn = bDefault;
            }

            return bReturn;
        }

        /// <summary>
        /// Same pattern for int values: the stored value on success, iDefault on failure.
        /// </summary>
        private int GetConfigurationAttribute(string strAttributeName, int iDefault)
        {
            int iReturn = iDefault;

            if (!BWCServiceController.GetConfigurationAttribute(strAttributeName, out iReturn, true))
            {
                iReturn = iDefault;
            }

            return iReturn;
        }

        /// <summary>
        /// Same pattern for strings; on failure the caller's default is returned, including a null
        /// default if one is passed.
        /// </summary>
        private string GetConfigurationAttribute(string strAttributeName, string strDefault)
        {
            string strReturn = strDefault;

            if (!BWCServiceController.GetConfigurationAttribute(strAttributeName, out strReturn, true))
            {
                strReturn = strDefault;
            }

            return strReturn;
        }

        /// <summary>
        /// Makes one store read per setting, eleven in all, and leaves per-network counts to be
        /// loaded lazily.
        /// </summary>
        private void Initialize()
        {
            // Cache configuration values
            _bDomainNoRulePinned = GetConfigurationAttribute(_strDomainNoRulePinned, false);
            _bShowAllApplicationsDomains = GetConfigurationAttribute(_strShowAllApplicationsDomains, false);
            _bSortAscending = GetConfigurationAttribute(_strSortAscending, true);
            // At construction the field still holds its initializer, so this passes 3 as the
            // fallback.
            _iSortColumnNumber = GetConfigurationAttribute(_strSortColumnNumber, _iSortColumnNumber);
            _iDisplayItemLifeTimeCleanupDelay = GetConfigurationAttribute(_strDisplayItemLifeTimeCleanupDelay, _iDisplayItemLifeTimeCleanupDelay_DefaultValue);
            _iMaxNumberTimesToDisplayUserNeedsBandwidthValues = GetConfigurationAttribute(_strMaxNumberTimesToDisplayUserNeedsBandwidthValues, _iMaxNumberTimesToDisplayUserNeedsBandwidthValues_DefaultValue);
            _iNumberTimesDisplayedMultiInterfaceNotificationOnEnable = GetConfigurationAttribute(_strNumberTimesDisplayedMultiInterfaceNotificationOnEnable, _iNumberTimesDisplayedMultiInterfaceNotificationOnEnable_DefaultValue);
            _iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange = GetConfigurationAttribute(_strNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange, _iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange_DefaultValue);
            _bProcessesPrefixedWithOther = GetConfigurationAttribute(_strProcessesPrefixedWithOther, _bProcessesPrefixedWithOther_DefaultValue);
            _bAutomaticPriorityMapping = GetConfigurationAttribute(_strAutomaticPriorityMapping, _bAutomaticPriorityMapping_DefaultValue);
            _strBrowserProcessesList = GetConfigurationAttribute(_strBrowserProcessesList_Config, _strBrowserProcessesList_DefaultValue);

            // Other caching, initialize the dictionary
            _dictionaryNumberTimesDisplayedUserNeedsBandwidthValuesForANetwork.Clear();
        }

        /// <summary>
        /// With bCached false, Initialize is never called, the fields keep their initializers, and
        /// getters go to the store on each call.
        /// </summary>
        internal KillerSettings(bool bCached)
        {
            _bCached = bCached;
            if (_bCached)
            {
                Initialize();
            }
        }

        #region IKillerSettings

        /// <summary>
        /// Gets or sets the DomainNoRulePinned
        /// </summary>
        /// <remarks>Default is not cached</remarks>
        public bool DomainNoRulePinned
        {
            // Getter pattern shared by the properties below: cached mode returns the field,
            // uncached mode rereads the store.
            get
            {
                if (_bCached)
                {
                    // Only Initialize and this instance's setter change the field, so a value
                    // written through another instance or through ConfigurationManager after
                    // construction is not seen here.
                    return _bDomainNoRulePinned;
                }
                else
                {
                    return GetConfigurationAttribute(_strDomainNoRulePinned, false);
                }
            }
            // Setter pattern shared below: the field is updated first, then the value is written
            // to the store.
            set
            {
                _bDomainNoRulePinned = value;
                // The bool returned by the store write is not checked, so the field takes the new
                // value whichever way the write goes.
                BWCServiceController.SetConfigurationAttribute(_strDomainNoRulePinned, value, true);
            }
        }

        /// <summary>
        /// Gets or sets the ShowAllApplicationsDomains
        /// </summary>
        /// <remarks>Default is not cached</remarks>
        public bool ShowAllApplicationsDomains
        {
            get
            {
                if (_bCached)
                {
                    return _bShowAllApplicationsDomains;
                }
                else
                {
                    return GetConfigurationAttribute(_strShowAllApplicationsDomains, false);
                }
            }
            set
            {
                _bShowAllApplicationsDomains = value;
                BWCServiceController.SetConfigurationAttribute(_strShowAllApplicationsDomains, value, true);
            }
        }

        /// <summary>
        /// Gets or sets the SortAscending
        /// </summary>
        /// <remarks>Default is not cached</remarks>
        public bool SortAscending
        {
            get
            {
                if (_bCached)
                {
                    return _bSortAscending;
                }
                else
                {
                    // In uncached mode a failed read yields false, while the cached field starts
                    // out and falls back to true.
                    return GetConfigurationAttribute(_strSortAscending, false);
                }
            }
            set
            {
                _bSortAscending = value;
                BWCServiceController.SetConfigurationAttribute(_strSortAscending, value, true);
            }
        }

        /// <summary>
        /// Gets or sets the SortColumnNumber
        /// </summary>
        /// <remarks>Default is not cached</remarks>
        public int SortColumnNumber
        {
            get
            {
                if (_bCached)
                {
                    return _iSortColumnNumber;
                }
                else
                {
                    // In uncached mode a failed read yields 1, while the cached path falls back to
                    // 3.
                    return GetConfigurationAttribute(_strSortColumnNumber, 1);
                }
            }
            set
            {
                _iSortColumnNumber = value;
                BWCServiceController.SetConfigurationAttribute(_strSortColumnNumber, value, true);
            }
        }

        /// <summary>
        /// Gets or sets the DisplayItemLifeTimeCleanupDelay
        /// </summary>
        /// <remarks>Default is not cached</remarks>
        public int DisplayItemLifeTimeCleanupDelay
        {
            get
            {
                if (_bCached)
                {
                    return _iDisplayItemLifeTimeCleanupDelay;
                }
                else
                {
                    return GetConfigurationAttribute(_strDisplayItemLifeTimeCleanupDelay, _iDisplayItemLifeTimeCleanupDelay_DefaultValue);
                }
            }
            set
            {
                _iDisplayItemLifeTimeCleanupDelay = value;
                BWCServiceController.SetConfigurationAttribute(_strDisplayItemLifeTimeCleanupDelay, value, true);
            }
        }

        /// <summary>
        /// Gets or sets the MaxNumberTimesToDisplayUserNeedsBandwidthValues
        /// </summary>
        /// <remarks>Default is not cached</remarks>
        public int MaxNumberTimesToDisplayUserNeedsBandwidthValues
        {
            // Read-only: there is no setter, so this value comes only from the store or its
            // default of 5.
            get
            {
                if (_bCached)
                {
                    return _iMaxNumberTimesToDisplayUserNeedsBandwidthValues;
                }
                else
                {
                    return GetConfigurationAttribute(_strMaxNumberTimesToDisplayUserNeedsBandwidthValues, _iMaxNumberTimesToDisplayUserNeedsBandwidthValues_DefaultValue);
                }
            }
        }

        /// <summary>
        /// Gets NumberTimesDisplayedUserNeedsBandwidthValues for a network
        /// </summary>
        /// <param name="strNetwork">The network name to check</param>
        /// <returns>the number of times display for the network</returns>
        public int GetNumberTimesDisplayedUserNeedsBandwidthValues(string strNetwork)
        {
            // The starting 0 is returned only if the store read below also falls back to its
            // default of 0.
            int iReturn = _NumberTimesDisplayedUserNeedsBandwidthValues_DefaultValue;
            bool bFoundValue = false;

            // Only cached instances look in the dictionary first; uncached instances always fall
            // through to the store read.
            if (_bCached)
            {
                // On a miss TryGetValue sets iReturn to 0, and the store read below then replaces
                // it.
                bFoundValue = _dictionaryNumberTimesDisplayedUserNeedsBandwidthValuesForANetwork.TryGetValue(_NumberTimesDisplayedUserNeedsBandwidthValuesNetworkPrefix + strNetwork, out iReturn);
            }

            // Example: the first cached call for "Home" misses, reads say 2 from the store and
            // records it, and the next call returns 2 with no store call.
            if (!bFoundValue)
            {
                // The key includes the prefix, so the same string is used for the store lookup and
                // the dictionary entry.
                iReturn = GetConfigurationAttribute(_NumberTimesDisplayedUserNeedsBandwidthValuesNetworkPrefix + strNetwork, _NumberTimesDisplayedUserNeedsBandwidthValues_DefaultValue);
                // Update the dictionary even if we are not caching this value
                _dictionaryNumberTimesDisplayedUserNeedsBandwidthValuesForANetwork[_NumberTimesDisplayedUserNeedsBandwidthValuesNetworkPrefix + strNetwork] = iReturn;
            }

            return iReturn;
        }

        /// <summary>
        /// Sets NumberTimesDisplayedUserNeedsBandwidthValues for a network
        /// </summary>
        /// <param name="strNetwork">The network name to set</param>
        /// <param name="iTimes">The number of times displayed for the network</param>
        public void SetNumberTimesDisplayedUserNeedsBandwidthValues(string strNetwork, int iTimes)
        {
            // Updates the dictionary in both modes, so a later cached get for this network returns
            // iTimes without a store read.
            _dictionaryNumberTimesDisplayedUserNeedsBandwidthValuesForANetwork[_NumberTimesDisplayedUserNeedsBandwidthValuesNetworkPrefix + strNetwork] = iTimes;
            // Persists the count under the same prefixed name that the getter reads.
            BWCServiceController.SetConfigurationAttribute((_NumberTimesDisplayedUserNeedsBandwidthValuesNetworkPrefix + strNetwork), iTimes, true);
        }

        /// <summary>
        /// Gets or sets the NumberTimesDisplayedMultiInterfaceNotificationOnEnable
        /// </summary>
        /// <remarks>Default is not cached</remarks>
        public int NumberTimesDisplayedMultiInterfaceNotificationOnEnable
        {
            // Setters for this property and the next one follow the same write-field-then-store
            // order as the others.
            get
            {
                if (_bCached)
                {
                    return _iNumberTimesDisplayedMultiInterfaceNotificationOnEnable;
                }
                else
                {
                    return GetConfigurationAttribute(_strNumberTimesDisplayedMultiInterfaceNotificationOnEnable, _iNumberTimesDisplayedMultiInterfaceNotificationOnEnable_DefaultValue);
                }
            }
            set
            {
                _iNumberTimesDisplayedMultiInterfaceNotificationOnEnable = value;
                BWCServiceController.SetConfigurationAttribute(_strNumberTimesDisplayedMultiInterfaceNotificationOnEnable, value, true);
            }
        }

        /// <summary>
        /// Gets or sets the NumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange
        /// </summary>
        /// <remarks>Default is not cached</remarks>
        public int NumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange
        {
            get
            {
                if (_bCached)
                {
                    return _iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange;
                }
                else
                {
                    return GetConfigurationAttribute(_strNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange, _iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange_DefaultValue);
                }
            }
            set
            {
                _iNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange = value;
                BWCServiceController.SetConfigurationAttribute(_strNumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange, value, true);
            }
        }

        /// <summary>
        /// Gets the ProcessesPrefixedWithOther
        /// </summary>
        /// <remarks>Default is not cached</remarks> 
        public bool ProcessesPrefixedWithOther
        {
            // Read-only: the value can come only from the store or the default of false, since no
            // setter is offered.
            get
            {
                if (_bCached)
                {
                    return _bProcessesPrefixedWithOther;
                }
                else
                {
                    return GetConfigurationAttribute(_strProcessesPrefixedWithOther, _bProcessesPrefixedWithOther_DefaultValue);
                }
            }
        }

        /// <summary>
        /// Gets or sets the AutomaticPriorityMapping
        /// </summary>
        /// <remarks>Default is not cached</remarks>
        public bool AutomaticPriorityMapping
        {
            // Both modes fall back to true when the store has no value.
            get
            {
                if (_bCached)
                {
                    return _bAutomaticPriorityMapping;
                }
                else
                {
                    return GetConfigurationAttribute(_strAutomaticPriorityMapping, _bAutomaticPriorityMapping_DefaultValue);
                }
            }
            set
            {
                _bAutomaticPriorityMapping = value;
                BWCServiceController.SetConfigurationAttribute(_strAutomaticPriorityMapping, value, true);
            }
        }

        /// <summary>
        /// Gets the BrowserProcessesList
        /// </summary>
        /// <remarks>Default is not cached</remarks>
        public string BrowserProcessesList
        {
            // Read-only; both modes fall back to the same built-in list when the store read fails.
            get
            {
                if (_bCached)
                {
                    return _strBrowserProcessesList;
                }
                else
                {
                    return GetConfigurationAttribute(_strBrowserProcessesList_Config, _strBrowserProcessesList_DefaultValue);
                }
            }
        }
        #endregion
    }
}
