namespace ZaldeLio
{
   /// <summary>
   /// Separate interface from IConfigurationManager, with its own accessor on IPrivoTia.
   /// </summary>
   public interface IConfigurationFileManager
   {
      bool GetCurrentProfile(out string strProfile);
      bool SetCurrentProfile(string strProfile);
      bool DownloadDataFiles();
   }

   /// <summary>
   /// Getters and setters come in pairs; the bool result stands apart from the value, which out
   /// parameters always force to be assigned.
   /// </summary>
   public interface IConfigurationManager
   {
      //clear stored cache
      bool ClearConfigurationData();
      //get any attribute
      bool GetConfigurationAttribute(string strAttribute, out object oValue);
      /// <summary>
      /// These overloads differ only in the out type, so the declared type of the caller's variable
      /// picks one; an implicitly typed out var is ambiguous and will not compile.
      /// </summary>
      bool GetConfigurationAttribute(string strAttribute, out string strValue);
      bool GetConfigurationAttribute(string strAttribute, out bool bValue);
      /// <summary>
      /// Setting goes through one object parameter, so int and bool values are boxed, while reads
      /// come back through these typed overloads.
      /// </summary>
      bool GetConfigurationAttribute(string strAttribute, out int iValue);
      //set any attribute
      bool SetConfigurationAttribute(string strAttribute, object oValue);
      //remove any attribute
      bool RemoveConfigurationAttribute(string strAttribute);
      //get the current driver poll interval
      bool GetPollInterval(out int iPollInterval);
      //get the service current knetstack.exe enabled state
      bool GetBandwidthControlEnabled(out bool bBandwidthControlEnabled);
      //set the service current knetstack.exe enabled state
      bool SetBandwidthControlEnabled(bool bBandwidthControlEnabled);
      //get the service current help directory
      bool GetHelpBasePath(out string strHelpBasePath);
      //get the service current run driver state
      bool GetRunDriver(out bool bRun);
      //set the service current run driver state
      bool SetRunDriver(bool bRun);
      //get the service DynamicBandwidthServiceModeType
      bool GetDynamicBandwidthServiceMode(out MibeNo.DynamicBandwidthServiceModeType eDynamicBandwidthServiceModeType);
      //set the service DynamicBandwidthServiceModeType
      bool SetDynamicBandwidthServiceMode(MibeNo.DynamicBandwidthServiceModeType eDynamicBandwidthServiceModeType);
      //get the service current run ap suggestion service state
      bool GetRunAPSuggestionService(out bool bRun);
      //set the service current run ap suggestion service state
      bool SetRunAPSuggestionService(bool bRun);
      //get the run speed test automatically on network connect state
      bool GetRunSpeedTestOnNetworkConnect(out MibeNo.RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType);
      //set the run speed test automatically on network connect state
      bool SetRunSpeedTestOnNetworkConnect(MibeNo.RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType);
      //get the data collection state
      bool GetDataCollection(out int iDataCollection);
      //set the data collection state
      bool SetDataCollection(int iDataCollection);
   }
}
