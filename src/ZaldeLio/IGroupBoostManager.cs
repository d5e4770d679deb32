/*
 * Manages group boost through an enabled state and two separate maps of IGroupBoostActionInfo
 * lists, one keyed by integer priority and one keyed by category name. Either map can be read
 * whole as a dictionary or read as just its keys. Single entries can be read, set or cleared by
 * key. Every method returns a bool for success, and reads come back through out parameters.
 */
using System.Collections.Generic;

namespace ZaldeLio
{
   public interface IGroupBoostManager
   {
      bool GetGroupBoostEnabledState(out MibeNo.GroupBoostState groupBoostEnabledState);
      bool SetGroupBoostEnabledState(MibeNo.GroupBoostState groupBoostEnabledState);
      bool ClearBoostedGroups();

      //Priority actions
      bool GetBoostedGroupPriorityList(out Dictionary<int, List<IGroupBoostActionInfo>> dictionaryPriorityToGroupBoostActionInfo);
      /// <summary>
      /// The out parameter type alone tells this overload apart, so callers must pass a
      /// List&lt;int&gt; variable to get only the priority keys.
      /// </summary>
      bool GetBoostedGroupPriorityList(out List<int> listPriorities);
      bool GetBoostedGroupPriorityActionList(int iPriority, out List<IGroupBoostActionInfo> listGroupBoostActionInfo);
      bool SetBoostedGroupPriorityActionList(int iPriority, List<IGroupBoostActionInfo> listGroupBoostActionInfo);
      bool ClearBoostedGroupPriorityActionList(int iPriority);

      //Category actions
      bool GetBoostedGroupCategoryList(out List<string> listCategories);
      /// <summary>
      /// As with priorities, the out type picks this overload, which returns the full
      /// category-to-actions dictionary.
      /// </summary>
      bool GetBoostedGroupCategoryList(out Dictionary<string, List<IGroupBoostActionInfo>> dictionaryCategoryToGroupBoostActionInfo);
      bool GetBoostedGroupCategoryActionList(string strCategory, out List<IGroupBoostActionInfo> listGroupBoostActionInfo);
      bool SetBoostedGroupCategoryActionList(string strCategory, List<IGroupBoostActionInfo> listGroupBoostActionInfo);
      bool ClearBoostedGroupCategoryActionList(string strCategory);

      //Wait/Currently Active actions
      bool GetBoostedGroupActiveStastics(out int iCPUUsage, out long lMemoryUsage);
   }
}
