/*
 * Describes a service action that targets either a priority level or a category. Outside code
 * builds one through the public factory, because the class itself is internal. Each factory
 * overload calls the matching constructor, and that constructor records the kind in Type.
 */
namespace ZaldeLio
{
    using System;

    public class GroupBoostActionInfoFactory
    {
        public static IGroupBoostActionInfo CreateGroupBoostActionInfo(int iPriority, string strServiceName, MibeNo.ServiceStart serviceStartType, MibeNo.ServiceState serviceState, bool bWait)
        {
            return new GroupBoostActionInfo(iPriority, strServiceName, serviceStartType, serviceState, bWait);
        }
        /// <summary>
        /// The overloads differ only in the type of the first parameter: an int selects the
        /// priority form and a string selects the category form.
        /// </summary>
        public static IGroupBoostActionInfo CreateGroupBoostActionInfo(string strCategoryName, string strServiceName, MibeNo.ServiceStart serviceStartType, MibeNo.ServiceState serviceState, bool bWait)
        {
            return new GroupBoostActionInfo(strCategoryName, strServiceName, serviceStartType, serviceState, bWait);
        }
    }
    internal class GroupBoostActionInfo : IGroupBoostActionInfo
    {
        /// <summary>
        /// Type and ServiceName are fixed at construction. The other properties, Priority and
        /// Category included, can be changed later without Type following.
        /// </summary>
        public GroupBoostActionInfoType Type { get; }
        public int Priority { get; set; }
        public string Category { get; set; }
        public string ServiceName { get; }
        public MibeNo.ServiceStart ServiceStartType { get; set; }
        public MibeNo.ServiceState ServiceState { get; set; }
        public bool Wait { get; set; }
        #region Constructors/Destructor
        internal GroupBoostActionInfo(int iPriority, string strServiceName, MibeNo.ServiceStart serviceStartType, MibeNo.ServiceState serviceState, bool bWait)
        {
            Type = GroupBoostActionInfoType.ePriority;
            Priority = iPriority;
            ServiceName = strServiceName;
            ServiceStartType = serviceStartType;
            ServiceState = serviceState;
            Wait = bWait;
        }
        internal GroupBoostActionInfo(string strCategoryName, string strServiceName, MibeNo.ServiceStart serviceStartType, MibeNo.ServiceState serviceState, bool bWait)
        {
            Type = GroupBoostActionInfoType.eCategory;
            Category = strCategoryName;
            // A category action has no priority, so -1 is stored; a priority action leaves
            // Category null.
            Priority = -1;
            ServiceName = strServiceName;
            ServiceStartType = serviceStartType;
            ServiceState = serviceState;
            Wait = bWait;
        }
        #endregion Constructors/Destructor
    }
}
