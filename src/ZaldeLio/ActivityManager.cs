/*
 * Exposes activity-rule settings and priority rules triggered by connection counts. Every member
 * ends in a call to a static method on BWCServiceController that passes true as its last argument.
 * Only GetPriorityConnectionCountTriggeredRules adds logic of its own: it fetches the list of rule
 * headers, then fetches the service actions for each header and pairs them. The class keeps no
 * state, so its methods can be called in any order.
 */
namespace ZaldeLio
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    internal class ActivityManager : IActivityManager
    {
        public bool GetActivityRulesEnabled(out bool bActivityRulesEnabled)
        {
            return BWCServiceController.GetActivityRulesEnabled(out bActivityRulesEnabled, true);
        }
        public bool SetActivityRulesEnabled(bool bActivityRulesEnabled)
        {
            return BWCServiceController.SetActivityRulesEnabled(bActivityRulesEnabled, true);
        }
        #region PriorityConnectionCountTriggeredRules
        public bool ClearPriorityConnectionCountTriggeredRules()
        {
            return BWCServiceController.ClearPriorityConnectionCountTriggeredRules(true);
        }
        /// <summary>
        /// Kept private, so outside callers get headers only paired with their actions, through
        /// GetPriorityConnectionCountTriggeredRules.
        /// </summary>
        private bool GetPriorityConnectionCountTriggeredRuleList(out List<IPriorityConnectionCountTriggeredInfo> listPriorityConnectionCountTriggeredInfo)
        {
            return BWCServiceController.GetPriorityConnectionCountTriggeredRuleList(out listPriorityConnectionCountTriggeredInfo, true);
        }
        private bool GetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, out List<IServiceActionInfo> listServiceActionInfo)
        {
            return BWCServiceController.GetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, out listServiceActionInfo, true);
        }
        /// <summary>
        /// The out list is always assigned, even on failure. If the header fetch fails, the list is
        /// empty and the result is false. Otherwise a header whose action fetch fails is skipped,
        /// and the result is whatever the last action fetch returned. With three headers where only
        /// the second fails, two tuples come back and the result is true. With no headers, the
        /// result is true and the list is empty.
        /// </summary>
        public bool GetPriorityConnectionCountTriggeredRules(out List<Tuple<IPriorityConnectionCountTriggeredInfo, List<IServiceActionInfo>>> listTuplePriorityConnectionCountTriggeredInfoToServiceActionInfoList)
        {
            var bSuccess = false;
            var listTuplePriorityConnectionCountTriggeredInfoToServiceActionInfoListReturn = new List<Tuple<IPriorityConnectionCountTriggeredInfo, List<IServiceActionInfo>>>();
            var listPriorityConnectionCountTriggeredInfo = (List<IPriorityConnectionCountTriggeredInfo>)null;
            bSuccess = GetPriorityConnectionCountTriggeredRuleList(out listPriorityConnectionCountTriggeredInfo);
            if (bSuccess)
            {
                var listServiceActionInfo = (List<IServiceActionInfo>)null;
                foreach (var priorityConnectionCountTriggeredInfo in listPriorityConnectionCountTriggeredInfo)
                {
                    // The same local is reused on each pass, so each tuple holds the list this
                    // call assigned for that header.
                    bSuccess = GetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, out listServiceActionInfo);
                    if (bSuccess)
                    {
                        listTuplePriorityConnectionCountTriggeredInfoToServiceActionInfoListReturn.Add
                        (
                            new Tuple<IPriorityConnectionCountTriggeredInfo, List<IServiceActionInfo>>
                            (
                                priorityConnectionCountTriggeredInfo,
                                listServiceActionInfo
                            )
                        );

                    }
                }
            }
            listTuplePriorityConnectionCountTriggeredInfoToServiceActionInfoList = listTuplePriorityConnectionCountTriggeredInfoToServiceActionInfoListReturn;
            return bSuccess;
        }
        public bool SetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, List<IServiceActionInfo> listServiceActionInfo)
        {
            return BWCServiceController.SetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, listServiceActionInfo, true);
        }
        public bool RemovePriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo)
        {
            return BWCServiceController.RemovePriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, true);
        }
        #endregion PriorityConnectionCountTriggeredRules
    }
}
