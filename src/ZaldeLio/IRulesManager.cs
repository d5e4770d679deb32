using System.Collections.Generic;

namespace ZaldeLio
{
   public interface IRulesManager
   {
      bool GetProcessDomainlist(bool bActive, out List<IProcessDomainInfo> listProcessDomainInfo);
      bool GetRecentDomainList(out List<string> listDomains);
      bool ClearProcessDomainRules();
      bool UpdateRule(IProcessDomainInfo processDomainInfo);

      /// <summary>
      /// Both percentages come from one call for the given process or domain.
      /// </summary>
      bool GetCurrentPercentageBandwidthUsage(IProcessDomainInfo processDomainInfo, out int iCurrentPercentageBandwidthUsageUp, out int iCurrentPercentageBandwidthUsageDown);

      //rate tracking, tracks processes (up and down speed, extra data) but not activated for bandwidth control, only when process domains are grabbed, very stressful
      bool EnableRateTracking { get; set; }
   }
}
