/*
 * Manages multi-interface routing type 2. It has the same priority routing and clear calls as the
 * type 1 manager, plus a list of interface types and a minimum signal strength. Every member
 * forwards to BWCServiceController and the class holds no fields, so each read returns whatever
 * the service reports at that moment.
 */
namespace ZaldeLio
{
    using MibeNo;
    using System.Collections.Generic;

    class MultiInterfaceRoutingManagerType2 : IMultiInterfaceRoutingManagerType2
    {
        //--------------------------------------------------------------------------------
        internal MultiInterfaceRoutingManagerType2()
        {
        }
        //--------------------------------------------------------------------------------
        public bool Clear()
        {
            bool bResult = BWCServiceController.ClearMultiInterfaceRoutingTypeData(true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetMultiInterfacePriorityRouting(bool bActive, out List<IMultiInterfacePriority> listMultiInterfacePriority)
        {
            // bActive is passed through unchanged; the service decides its effect on the returned
            // list.
            bool bResult = BWCServiceController.GetMultiInterfacePriorityRouting(bActive, out listMultiInterfacePriority, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority)
        {
            bool bResult = BWCServiceController.SetMultiInterfacePriorityRouting(listMultiInterfacePriority, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetTypeOrder(out List<NetworkInterfaceType_Type> listNetworkInterfaceType_Type)
        {
            // The order is read as a list; SetTypeOrder sends a list of the same element type
            // back.
            bool bResult = BWCServiceController.GetMultiInterfaceTypeOrder(out listNetworkInterfaceType_Type, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool SetTypeOrder(List<NetworkInterfaceType_Type> listNetworkInterfaceType_Type)
        {
            bool bResult = BWCServiceController.SetMultiInterfaceTypeOrder(listNetworkInterfaceType_Type, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public int SignalStrengthMinimum
        {
            get
            {
                int iSignalStrengthMinimum = 0;
                // The bool result of this call is not checked. The getter returns whatever the
                // call assigns to its out parameter, and that always overwrites the initial 0.
                BWCServiceController.GetMultiInterfaceSignalStrengthMinimum(out iSignalStrengthMinimum, true);
                return iSignalStrengthMinimum;
            }
            set
            {
                // The call's success flag is discarded, so a failed write is not visible to the
                // caller.
                BWCServiceController.SetMultiInterfaceSignalStrengthMinimum(value, true);
            }
        }
    }
}
