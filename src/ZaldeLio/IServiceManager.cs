using System.Collections.Generic;

namespace ZaldeLio
{
   /// <summary>
   /// Both methods return bool with results only in out values, which C# always assigns.
   /// </summary>
   public interface IServiceManager
   {
      /// <summary>
      /// Get driver state
      /// </summary>
      bool GetDriverState(out MibeNo.ServiceState eDriverState);

      /// <summary>
      /// Get all win32 services currently on operating system
      /// </summary>
      bool GetWin32ServiceList(bool bOnlyActive, out List<IWin32ServiceInfo> listWin32ServiceInfo);
   }
}
