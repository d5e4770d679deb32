/*
 * Routing manager for the Type2 mode. It has the same clear and priority list calls as Type1, and
 * adds an ordered list of interface types and a settable minimum signal strength.
 */
using System.Collections.Generic;

namespace ZaldeLio
{
   public interface IMultiInterfaceRoutingManagerType2
   {
      bool Clear();
      bool GetMultiInterfacePriorityRouting(bool bActive, out List<IMultiInterfacePriority> listMultiInterfacePriority);
      bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority);
      bool GetTypeOrder(out List<MibeNo.NetworkInterfaceType_Type> listNetworkInterfaceType_Type);
      bool SetTypeOrder(List<MibeNo.NetworkInterfaceType_Type> listNetworkInterfaceType_Type);
      int SignalStrengthMinimum { get; set; }
   }
}
