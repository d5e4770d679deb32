/*
 * Exposes group boost settings by forwarding each call to static methods on BWCServiceController,
 * always with true as the final argument, and returning that call's success flag unchanged. The
 * enabled state, clearing all boosted groups and the active CPU and memory statistics are each a
 * single call. Boosted groups are kept in two keyed sets, one keyed by integer priority and one by
 * category name, and each set has get, set and clear operations on a per-key action list. The two
 * dictionary overloads combine a key-list query with one action-list query per key, so they make
 * one plus N service calls for N keys.
 */
namespace ZaldeLio
{
    using MibeNo;
    using System.Collections.Generic;

    class GroupBoostManager : IGroupBoostManager
    {
        //--------------------------------------------------------------------------------
        public bool GetGroupBoostEnabledState(out GroupBoostState groupBoostEnabledState)
        {
            bool bResult = BWCServiceController.GetGroupBoostEnabledState(out groupBoostEnabledState, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool SetGroupBoostEnabledState(GroupBoostState groupBoostEnabledState)
        {
            bool bResult = BWCServiceController.SetGroupBoostEnabledState(groupBoostEnabledState, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool ClearBoostedGroups()
        {
            bool bResult = BWCServiceController.ClearBoostedGroups(true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetBoostedGroupPriorityList(out Dictionary<int, List<IGroupBoostActionInfo>> dictionaryPriorityToGroupBoostActionInfo)
        {
            // Stays false unless the priority list itself is fetched; failures of individual
            // per-priority fetches never change it.
            bool bSuccess = false;
            // Built locally and assigned to the out parameter at the end, so the caller receives
            // an empty dictionary rather than null when the priority list cannot be fetched.
            Dictionary<int, List<IGroupBoostActionInfo>> _dictionaryPriorityToGroupBoostActionInfo = new Dictionary<int, List<IGroupBoostActionInfo>>();
            // The empty list created here only satisfies the initializer; the out argument of the
            // call below always replaces it.
            List<int> listPriorities = new List<int>();
            if (BWCServiceController.GetBoostedGroupPriorityList(out listPriorities, true))
            {
                foreach (int iPriority in listPriorities)
                {
                    List<IGroupBoostActionInfo> listGroupBoostActionInfo = new List<IGroupBoostActionInfo>();
                    // A priority whose action list cannot be read is left out of the dictionary
                    // without failing the whole call. For example, priorities [1, 3] where only
                    // the read for 3 fails yield a dictionary holding just priority 1, and the
                    // method returns true.
                    if (BWCServiceController.GetBoostedGroupPriorityActionList(iPriority, out listGroupBoostActionInfo, true))
                    {
                        // Dictionary.Add throws ArgumentException if the service lists the same
                        // priority twice, so the priority list must hold distinct values.
                        _dictionaryPriorityToGroupBoostActionInfo.Add(iPriority, listGroupBoostActionInfo);
                    }
                }

                bSuccess = true;
            }

            dictionaryPriorityToGroupBoostActionInfo = _dictionaryPriorityToGroupBoostActionInfo;

            return bSuccess;
        }
        //--------------------------------------------------------------------------------
        public bool GetBoostedGroupPriorityList(out List<int> listPriorities)
        {
            // Returns only the priority keys; callers then fetch each action list with
            // GetBoostedGroupPriorityActionList, which is the pairing the dictionary overload
            // above performs.
            bool bResult = BWCServiceController.GetBoostedGroupPriorityList(out listPriorities, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetBoostedGroupPriorityActionList(int iPriority, out List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            bool bResult = BWCServiceController.GetBoostedGroupPriorityActionList(iPriority, out listGroupBoostActionInfo, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool SetBoostedGroupPriorityActionList(int iPriority, List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            bool bResult = BWCServiceController.SetBoostedGroupPriorityActionList(iPriority, listGroupBoostActionInfo, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool ClearBoostedGroupPriorityActionList(int iPriority)
        {
            bool bResult = BWCServiceController.ClearBoostedGroupPriorityActionList(iPriority, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetBoostedGroupCategoryList(out Dictionary<string, List<IGroupBoostActionInfo>> dictionaryCategoryToGroupBoostActionInfo)
        {
            // Works like the priority dictionary overload but is keyed by category name. The
            // dictionary uses the default string comparer, so names that differ only in case
            // become separate keys, and an exact duplicate from the service makes Add throw.
            bool bSuccess = false;
            Dictionary<string, List<IGroupBoostActionInfo>> _dictionaryCategoryToGroupBoostActionInfo = new Dictionary<string, List<IGroupBoostActionInfo>>();
            List<string> listCategories = new List<string>();
            if (BWCServiceController.GetBoostedGroupCategoryList(out listCategories, true))
            {
                foreach (string strCategory in listCategories)
                {
                    List<IGroupBoostActionInfo> listGroupBoostActionInfo = new List<IGroupBoostActionInfo>();
                    // A category whose action list cannot be read is skipped, and the method still
                    // reports success.
                    if (BWCServiceController.GetBoostedGroupCategoryActionList(strCategory, out listGroupBoostActionInfo, true))
                    {
                        _dictionaryCategoryToGroupBoostActionInfo.Add(strCategory, listGroupBoostActionInfo);
                    }
                }

                bSuccess = true;
            }

            // Assigned on every path, so the out dictionary is non-null even when the category
            // list query fails.
            dictionaryCategoryToGroupBoostActionInfo = _dictionaryCategoryToGroupBoostActionInfo;

            return bSuccess;
        }
        //--------------------------------------------------------------------------------
        public bool GetBoostedGroupCategoryList(out List<string> listCategories)
        {
            bool bResult = BWCServiceController.GetBoostedGroupCategoryList(out listCategories, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetBoostedGroupCategoryActionList(string strCategory, out List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            bool bResult = BWCServiceController.GetBoostedGroupCategoryActionList(strCategory, out listGroupBoostActionInfo, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool SetBoostedGroupCategoryActionList(string strCategory, List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            bool bResult = BWCServiceController.SetBoostedGroupCategoryActionList(strCategory, listGroupBoostActionInfo, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool ClearBoostedGroupCategoryActionList(string strCategory)
        {
            bool bResult = BWCServiceController.ClearBoostedGroupCategoryActionList(strCategory, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetBoostedGroupActiveStastics(out int iCPUUsage, out long lMemoryUsage)
        {
            // Both statistics arrive through out parameters from one service call, and the
            // returned flag is that call's result.
            bool bResult = BWCServiceController.GetBoostedGroupActiveStastics(out iCPUUsage, out lMemoryUsage, true);
            return bResult;
        }
    }
}
