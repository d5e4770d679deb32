using MibeNo;

namespace ZaldeLio
{
    /// <summary>
    /// Class to implement IConfigurationManager
    /// </summary>
    internal class ConfigurationManager : IConfigurationManager
    {
        #region IConfigurationManager

        /// <summary>
        /// Clears all configuration data (calls BWCServiceController.ClearConfigurationData())
        /// </summary>
        /// <returns>true if able to clear, otherwise false</returns>
        public bool ClearConfigurationData()
        {
            // Stateless pass-through to BWCServiceController. Every member forwards its arguments
            // with a trailing true and returns the controller's result unchanged. Nothing is
            // cached or retried here.
            return BWCServiceController.ClearConfigurationData(true);
        }

        /// <summary>
        /// Gets a configuration attribue (calls BWCServiceController.GetConfigurationAttribute)
        /// </summary>
        /// <param name="strAttribute">The name of the configuration attribute</param>
        /// <param name="oValue">Returns the configuration attribute value</param>
        /// <returns>true if able to get the value of the configuration attribute, otherwise false</returns>
        public bool GetConfigurationAttribute(string strAttribute, out object oValue)
        {
            // The overload is picked at compile time from the type of the out variable. A bool
            // variable binds to the bool overload, not to this object one.
            return BWCServiceController.GetConfigurationAttribute(strAttribute, out oValue, true);
        }

        /// <summary>
        /// Gets a configuration attribue (calls BWCServiceController.GetConfigurationAttribute)
        /// </summary>
        /// <param name="strAttribute">The name of the configuration attribute</param>
        /// <param name="strValue">Returns the configuration attribute value</param>
        /// <returns>true if able to get the value of the configuration attribute, otherwise false</returns>
        public bool GetConfigurationAttribute(string strAttribute, out string strValue)
        {
            // When this returns false, strValue holds whatever the controller assigned. Check the
            // return value before using it; KillerSettings falls back to its own default in that
            // case.
            return BWCServiceController.GetConfigurationAttribute(strAttribute, out strValue, true);
        }

        /// <summary>
        /// Gets a configuration attribue (calls BWCServiceController.GetConfigurationAttribute)
        /// </summary>
        /// <param name="strAttribute">The name of the configuration attribute</param>
        /// <param name="bValue">Returns the configuration attribute value</param>
        /// <returns>true if able to get the value of the configuration attribute, otherwise false</returns>
        public bool GetConfigurationAttribute(string strAttribute, out bool bValue)
        {
            // As with the other overloads, bValue is only meaningful when the call returns true.
            return BWCServiceController.GetConfigurationAttribute(strAttribute, out bValue, true);
        }

        /// <summary>
        /// Gets a configuration attribue (calls BWCServiceController.GetConfigurationAttribute)
        /// </summary>
        /// <param name="strAttribute">The name of the configuration attribute</param>
        /// <param name="iValue">Returns the configuration attribute value</param>
        /// <returns>true if able to get the value of the configuration attribute, otherwise false</returns>
        public bool GetConfigurationAttribute(string strAttribute, out int iValue)
        {
            // iValue is only meaningful when the call returns true. No range check is applied
            // here.
            return BWCServiceController.GetConfigurationAttribute(strAttribute, out iValue, true);
        }

        /// <summary>
        /// Sets a configuration attribue (calls BWCServiceController.SetConfigurationAttribute)
        /// </summary>
        /// <param name="strAttribute">The name of the configuration attribute</param>
        /// <param name="oValue">The configuration attribute value to set</param>
        /// <returns>true if able to set the value of the configuration attribute, otherwise false</returns>
        public bool SetConfigurationAttribute(string strAttribute, object oValue)
        {
            // The value is passed as object, so any type reaches the controller unchecked at this
            // layer.
            return BWCServiceController.SetConfigurationAttribute(strAttribute, oValue, true);
        }

        /// <summary>
        /// Removes a configuration attribue (calls BWCServiceController.RemoveConfigurationAttribute)
        /// </summary>
        /// <param name="strAttribute">The name of the configuration attribute to be removed</param>
        /// <returns>true if able to remove the configuration attribute, otherwise false</returns>
        public bool RemoveConfigurationAttribute(string strAttribute)
        {
            // The outcome for a name that does not exist is whatever the controller reports.
            return BWCServiceController.RemoveConfigurationAttribute(strAttribute, true);
        }

        /// <summary>
        /// Gets the poll interval (calls BWCServiceController.GetPollInterval)
        /// </summary>
        /// <param name="iPollInterval">Returns the poll interval</param>
        /// <returns>true if able to get the poll interval, otherwise false</returns>
        public bool GetPollInterval(out int iPollInterval)
        {
            // The value comes back as a raw int with no unit conversion or range check.
            return BWCServiceController.GetPollInterval(out iPollInterval, true);
        }

        /// <summary>
        /// Gets the bandwidth control enabled state (calls BWCServiceController.GetBandwidthControlEnabled)
        /// </summary>
        /// <param name="bBandwidthControlEnabled">Returns the bandwidth control enabled state</param>
        /// <returns>true if able to get the bandwidth control enabled state, otherwise false</returns>
        public bool GetBandwidthControlEnabled(out bool bBandwidthControlEnabled)
        {
            // bBandwidthControlEnabled is only meaningful when this returns true.
            return BWCServiceController.GetBandwidthControlEnabled(out bBandwidthControlEnabled, true);
        }

        /// <summary>
        /// Sets the bandwidth control enabled state (calls BWCServiceController.SetBandwidthControlEnabled)
        /// </summary>
        /// <param name="bBandwidthControlEnabled">The bandwidth control enabled state to set</param>
        /// <returns>true if able to set the bandwidth control enabled state, otherwise false</returns>
        public bool SetBandwidthControlEnabled(bool bBandwidthControlEnabled)
        {
            // The bool result is the only signal of failure; no exception is raised here.
            return BWCServiceController.SetBandwidthControlEnabled(bBandwidthControlEnabled, true);
        }

        /// <summary>
        /// Gets the base path where help is stored (calls BWCServiceController.GetHelpBasePath)
        /// </summary>
        /// <param name="strHelpBasePath">Returns the help base path</param>
        /// <returns>true if able to get the help base path, otherwise false</returns>
        public bool GetHelpBasePath(out string strHelpBasePath)
        {
            // On false the out string should not be relied on; it may be null or empty.
            return BWCServiceController.GetHelpBasePath(out strHelpBasePath, true);
        }

        /// <summary>
        /// Gets the run driver state (calls BWCServiceController.GetRunDriver)
        /// </summary>
        /// <param name="bRun">Returns the run driver state</param>
        /// <returns>true if able to get the run driver state, otherwise false</returns>
        public bool GetRunDriver(out bool bRun)
        {
            // bRun is only meaningful when the call returns true.
            return BWCServiceController.GetRunDriver(out bRun, true);
        }

        /// <summary>
        /// Sets the run driver state (calls BWCServiceController.SetRunDriver)
        /// </summary>
        /// <param name="bRun">The run driver state to set</param>
        /// <returns>true if able to set the run driver state, otherwise false</returns>
        public bool SetRunDriver(bool bRun)
        {
            // The bool result is the only failure signal.
            return BWCServiceController.SetRunDriver(bRun, true);
        }

        /// <summary>
        /// Gets the dynamic bandwidth service mode (calls BWCServiceController.GetDynamicBandwidthServiceMode)
        /// </summary>
        /// <param name="eDynamicBandwidthServiceModeType">Returns the dynamic bandwidth service mode</param>
        /// <returns>true if able to get the dynamic bandwidth service mode, otherwise false</returns>
        public bool GetDynamicBandwidthServiceMode(out DynamicBandwidthServiceModeType eDynamicBandwidthServiceModeType)
        {
            // The enum value comes back as given by the controller, without any validation here.
            return BWCServiceController.GetDynamicBandwidthServiceMode(out eDynamicBandwidthServiceModeType, true);
        }

        /// <summary>
        /// Sets the dynamic bandwidth service mode (calls BWCServiceController.SetDynamicBandwidthServiceMode)
        /// </summary>
        /// <param name="eDynamicBandwidthServiceModeType">The dynamic bandwidth service mode to set</param>
        /// <returns>true if able to set the dynamic bandwidth service mode, otherwise false</returns>
        public bool SetDynamicBandwidthServiceMode(DynamicBandwidthServiceModeType eDynamicBandwidthServiceModeType)
        {
            // The enum is forwarded without checking that it is a defined member.
            return BWCServiceController.SetDynamicBandwidthServiceMode(eDynamicBandwidthServiceModeType, true);
        }

        /// <summary>
        /// Gets the run ap suggestion service state (calls BWCServiceController.GetRunAPSuggestionService)
        /// </summary>
        /// <param name="bRun">Returns the run ap suggestion service state</param>
        /// <returns>true if able to get the run ap suggestion service state, otherwise false</returns>
        public bool GetRunAPSuggestionService(out bool bRun)
        {
            // bRun is only meaningful when the call returns true.
            return BWCServiceController.GetRunAPSuggestionService(out bRun, true);
        }

        /// <summary>
        /// Sets the run ap suggestion service state (calls BWCServiceController.SetRunAPSuggestionService)
        /// </summary>
        /// <param name="bRun">The run ap suggestion service state to set</param>
        /// <returns>true if able to set the run ap suggestion service state, otherwise false</returns>
        public bool SetRunAPSuggestionService(bool bRun)
        {
            // The bool result is the only failure signal.
            return BWCServiceController.SetRunAPSuggestionService(bRun, true);
        }

        /// <summary>
        /// Clear the network info and network interface info lists (calls BWCServiceController.ClearNetworkInfoAndInterfaceLists)
        /// </summary>
        /// <returns>true if able to clear, otherwise false</returns>
        public bool ClearNetworkInfoAndInterfaceLists()
        {
            // This clears both the network info list and the interface list in one controller
            // call.
            return BWCServiceController.ClearNetworkInfoAndInterfaceLists(true);
        }

        /// <summary>
        /// Gets the run speed test on network connect (calls BWCServiceController.GetRunSpeedTestOnNetworkConnect)
        /// </summary>
        /// <param name="eRunSpeedTestOnNetworkConnectType">Returns the run speed test on network connect</param>
        /// <returns>true if able to get the run speed test on network connect, otherwise false</returns>
        public bool GetRunSpeedTestOnNetworkConnect(out RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType)
        {
            // The out enum is only meaningful when this returns true.
            return BWCServiceController.GetRunSpeedTestOnNetworkConnect(out eRunSpeedTestOnNetworkConnectType, true);
        }

        /// <summary>
        /// Sets the run speed test on network connect (calls BWCServiceController.SetRunSpeedTestOnNetworkConnect)
        /// </summary>
        /// <param name="eRunSpeedTestOnNetworkConnectType">The run speed test on network connect to set</param>
        /// <returns>true if able to set the run speed test on network connect, otherwise false</returns>
        public bool SetRunSpeedTestOnNetworkConnect(RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType)
        {
            // The enum is forwarded unvalidated.
            return BWCServiceController.SetRunSpeedTestOnNetworkConnect(eRunSpeedTestOnNetworkConnectType, true);
        }

        /// <summary>
        /// Gets the data collection (calls BWCServiceController.GetDataCollection)
        /// </summary>
        /// <param name="iDataCollection">Returns the data collection</param>
        /// <returns>true if able to get the data collection, otherwise false</returns>
        public bool GetDataCollection(out int iDataCollection)
        {
            // The out int is only meaningful when this returns true.
            return BWCServiceController.GetDataCollection(out iDataCollection, true);
        }

        /// <summary>
        /// Sets the data collection (calls BWCServiceController.SetDataCollection)
        /// </summary>
        /// <param name="iDataCollection">The data collection to set</param>
        /// <returns>true if able to set the data collection, otherwise false</returns>
        public bool SetDataCollection(int iDataCollection)
        {
            // The int is forwarded with no range check.
            return BWCServiceController.SetDataCollection(iDataCollection, true);
        }

        #endregion
    }
}
