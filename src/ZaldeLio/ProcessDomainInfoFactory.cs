/*
 * Public entry point for building IProcessDomainInfo objects outside this assembly, since
 * ProcessDomainInfo and its constructors are internal. Each method forwards to one constructor and
 * returns the result typed as the interface.
 */
namespace ZaldeLio
{
    using MibeNo;

    //--------------------------------------------------------------------------------
    public class ProcessDomainInfoFactory
    {
        //--------------------------------------------------------------------------------
        public static IProcessDomainInfo CreateProcessDomainInfo(string strName, string strCategory, ProcessDomainType type)
        {
            // The three-argument form relies on the short constructor's defaults: not hidden, not
            // pinned, and -1 for priority and both bandwidth limits.
            return new ProcessDomainInfo(strName, strCategory, type);
        }

        //--------------------------------------------------------------------------------
        public static IProcessDomainInfo CreateProcessDomainInfo(string strName, string strCategory, string strDescription, string strImagePath,
                                        ProcessDomainType type, bool bActive, int iNetworkInterfaceInfoID, bool bHidden, bool bPinned,
                                        RuleState eRuleState, int iPriority, int iBandwidthLimitUp, int iBandwidthLimitDown,
                                        long lCurrentBandwidthUsageUp, long lCurrentBandwidthUsageDown, long lCurrentBandwidthDroppedUp, long lCurrentBandwidthDroppedDown, long lAverageLatencyUp, long lAverageLatencyDown)
        {
            return new ProcessDomainInfo(strName, strCategory, strDescription, strImagePath, type, bActive, iNetworkInterfaceInfoID,
                                            bHidden, bPinned, eRuleState, iPriority, iBandwidthLimitUp, iBandwidthLimitDown,
                                            lCurrentBandwidthUsageUp, lCurrentBandwidthUsageDown, lCurrentBandwidthDroppedUp, lCurrentBandwidthDroppedDown, lAverageLatencyUp, lAverageLatencyDown);
        }

        //--------------------------------------------------------------------------------
        public static IProcessDomainInfo CopyProcessDomainInfo(IProcessDomainInfo processDomainInfo)
        {
            // Builds a new ProcessDomainInfo whose properties are copied from the argument, which
            // may be any implementation of the interface.
            return new ProcessDomainInfo(processDomainInfo);
        }
    }
    //--------------------------------------------------------------------------------
}
