/*
 * Manages priority routing for multi-interface routing type 1 by forwarding each call to
 * BWCServiceController with true as the final argument. Instances hold no state and come from the
 * internal constructor, for example through MultiInterfaceManager.MultiInterfaceRoutingObject.
 */
namespace ZaldeLio
{
    using MibeNo;
    using System.Collections.Generic;

    class MultiInterfaceRoutingManagerType1 : IMultiInterfaceRoutingManagerType1
    {
        //--------------------------------------------------------------------------------
        internal MultiInterfaceRoutingManagerType1()
        {
        }
        //--------------------------------------------------------------------------------
        public bool Clear()
        {
            // Uses the same clearing call that the type 2 manager's Clear uses.
            bool bResult = BWCServiceController.ClearMultiInterfaceRoutingTypeData(true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetMultiInterfacePriorityRouting(bool bActive, out List<IMultiInterfacePriority> listMultiInterfacePriority)
        {
            bool bResult = BWCServiceController.GetMultiInterfacePriorityRouting(bActive, out listMultiInterfacePriority, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority)
        {
            bool bResult = BWCServiceController.SetMultiInterfacePriorityRouting(listMultiInterfacePriority, true);
            return bResult;
        }
    }
}
