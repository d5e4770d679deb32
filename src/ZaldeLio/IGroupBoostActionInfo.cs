/*
 * One group boost action for a named service, holding a start type, a ServiceState and a Wait
 * flag. Type tells whether the action sits under a category or under a priority.
 */
using System;

namespace ZaldeLio
{
   public enum GroupBoostActionInfoType
   {
      eCategory,
      ePriority
   }

   public interface IGroupBoostActionInfo
   {
      GroupBoostActionInfoType Type { get; }
      int Priority { get; set; }
      string Category { get; set; }
      string ServiceName { get; }
      MibeNo.ServiceStart ServiceStartType { get; set; }
      MibeNo.ServiceState ServiceState { get; set; }
      bool Wait { get; set; }
   }
}
