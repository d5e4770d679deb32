/*
 * Routing manager for the Type1 mode. It clears, reads and writes the list of
 * IMultiInterfacePriority entries, and a read takes a bActive flag.
 */
using System.Collections.Generic;

namespace ZaldeLio
{
   public interface IMultiInterfaceRoutingManagerType1
   {
      bool Clear();
      bool GetMultiInterfacePriorityRouting(bool bActive, out List<IMultiInterfacePriority> listMultiInterfacePriority);
      bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority);
   }
}
