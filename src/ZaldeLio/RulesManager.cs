/*
 * Manages process and domain rules by forwarding each call to static members of
 * BWCServiceController and holds no state of its own. EnableRateTracking reads and writes the
 * controller's static property directly, so every RulesManager instance shares that setting.
 */
namespace ZaldeLio
{
    using System.Collections.Generic;
    using MibeNo;

    class RulesManager : IRulesManager
    {
        //--------------------------------------------------------------------------------
        public bool ClearProcessDomainRules()
        {
            bool bResult = BWCServiceController.ClearProcessDomainRules(true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetProcessDomainlist(bool bActive, out List<IProcessDomainInfo> listProcessDomainInfo)
        {
            // bActive is passed through unchanged, and the entries come back through the out list.
            bool bResult = BWCServiceController.GetProcessDomainlist(bActive, out listProcessDomainInfo, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        // Return a list of domains the NP engine has seen
        public bool GetRecentDomainList(out List<string> listDomains)
        {
            bool bResult = BWCServiceController.GetRecentDomainList(out listDomains, true);
            return bResult;
        }

        //--------------------------------------------------------------------------------
        public bool UpdateRule(IProcessDomainInfo processDomainInfo)
        {
            bool bResult = BWCServiceController.UpdateRule(processDomainInfo, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetCurrentPercentageBandwidthUsage(IProcessDomainInfo processDomainInfo, out int iCurrentPercentageBandwidthUsageUp, out int iCurrentPercentageBandwidthUsageDown)
        {
            // Unlike the other calls here, no trailing true is passed. Both percentages arrive
            // through out parameters.
            bool bResult = BWCServiceController.GetCurrentPercentageBandwidthUsage(processDomainInfo, out iCurrentPercentageBandwidthUsageUp, out iCurrentPercentageBandwidthUsageDown);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool EnableRateTracking
        {
            get { return BWCServiceController.EnableRateTracking; }
            set { BWCServiceController.EnableRateTracking = value; }
        }
        //--------------------------------------------------------------------------------
    }
}
