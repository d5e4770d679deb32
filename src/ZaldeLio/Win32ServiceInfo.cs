/*
 * Plain holder implementing IWin32ServiceInfo. It is built from five separate values or by copying
 * another IWin32ServiceInfo.
 */
namespace ZaldeLio
{
   /// <summary>
   /// It has no access modifier, so the class is internal, and outside code sees it only as
   /// IWin32ServiceInfo.
   /// </summary>
   class Win32ServiceInfo : IWin32ServiceInfo
   {
      public string Name { get; set; }
      public string DisplayName { get; set; }
      public string Description { get; set; }
      public MibeNo.ServiceType ServiceType { get; set; }
      public MibeNo.ServiceState ServiceState { get; set; }

      /// <summary>
      /// Stores each argument as given with no checks, so a null string stays null.
      /// </summary>
      internal Win32ServiceInfo(string strName,
                                string strDisplayName,
                                string strDescription,
                                MibeNo.ServiceType serviceType,
                                MibeNo.ServiceState serviceState)
      {
         Name = strName;
         DisplayName = strDisplayName;
         Description = strDescription;
         ServiceType = serviceType;
         ServiceState = serviceState;
      }

      /// <summary>
      /// Copies all five properties one at a time, so later property assignments on rhs don't
      /// affect this object. A null rhs throws NullReferenceException on the first read.
      /// </summary>
      internal Win32ServiceInfo(IWin32ServiceInfo rhs)
      {         
         Name = rhs.Name;
         DisplayName = rhs.DisplayName;
         Description = rhs.Description;
         ServiceType = rhs.ServiceType;
         ServiceState = rhs.ServiceState;
      }
   }
}
