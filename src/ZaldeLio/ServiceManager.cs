/*
 * Reports the driver state and the list of Win32 services by forwarding to BWCServiceController
 * with true as the final argument; bOnlyActive is passed through unchanged.
 */
namespace ZaldeLio
{
    using MibeNo;
    using System.Collections.Generic;

    class ServiceManager : IServiceManager
    {
        //--------------------------------------------------------------------------------
        public bool GetDriverState(out ServiceState eDriverState)
        {
            bool bResult = BWCServiceController.GetDriverState(out eDriverState, true);
            return bResult;
        }
        //--------------------------------------------------------------------------------
        public bool GetWin32ServiceList(bool bOnlyActive, out List<IWin32ServiceInfo> listWin32ServiceInfo)
        {
            bool bResult = BWCServiceController.GetWin32ServiceList(bOnlyActive, out listWin32ServiceInfo, true);
            return bResult;
        }
    }
}
