namespace ZaldeLio
{
   public interface IKillerSettings
   {
      bool DomainNoRulePinned { get; set; }
      bool ShowAllApplicationsDomains { get; set; }
      bool SortAscending { get; set; }
      bool AutomaticPriorityMapping { get; set; }

      int SortColumnNumber { get; set; }
      int DisplayItemLifeTimeCleanupDelay { get; set; }  //in seconds, after the network device entry (network type and speed) already disconnected, before its automatically removed if not selected.

      int MaxNumberTimesToDisplayUserNeedsBandwidthValues { get;}
      /// <summary>
      /// A method pair rather than a property because each count is kept per network name.
      /// </summary>
      int GetNumberTimesDisplayedUserNeedsBandwidthValues(string strNetwork);
      void SetNumberTimesDisplayedUserNeedsBandwidthValues(string strNetwork, int iTimes);

      int NumberTimesDisplayedMultiInterfaceNotificationOnEnable { get; set; }
      int NumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange { get; set; }

      /// <summary>
      /// Get-only, unlike the display settings above.
      /// </summary>
      bool ProcessesPrefixedWithOther { get; }
      string BrowserProcessesList { get; }
   }
}
