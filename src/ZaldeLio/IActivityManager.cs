/*
 * Holds a global on/off switch for activity rules and a set of rules. Each rule pairs an
 * IPriorityConnectionCountTriggeredInfo trigger with a list of IServiceActionInfo actions. Each
 * method reports success through its bool return, and reads come back through out parameters.
 */
using System;
using System.Collections.Generic;

namespace ZaldeLio
{
   public interface IActivityManager
   {
      bool GetActivityRulesEnabled(out bool bActivityRulesEnabled);
      bool SetActivityRulesEnabled(bool bActivityRulesEnabled);

      bool ClearPriorityConnectionCountTriggeredRules();
      /// <summary>
      /// Each tuple holds one trigger as Item1 and that trigger's action list as Item2.
      /// </summary>
      bool GetPriorityConnectionCountTriggeredRules(out List<Tuple<IPriorityConnectionCountTriggeredInfo, List<IServiceActionInfo>>> listTuplePriorityConnectionCountTriggeredInfoToServiceActionInfoList);
      bool SetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, List<IServiceActionInfo> listServiceActionInfo);
      /// <summary>
      /// Removal takes only the trigger and no action list.
      /// </summary>
      bool RemovePriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo);
   }
}
