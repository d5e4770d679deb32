/*
 * Settable description of one operating system service: name, display name, description, type and
 * state.
 */
namespace ZaldeLio
{
   public interface IWin32ServiceInfo
   {
      string Name { get; set; }
      string DisplayName { get; set; }
      string Description { get; set; }
      MibeNo.ServiceType ServiceType { get; set; }
      MibeNo.ServiceState ServiceState { get; set; }
   }
}
