/*
 * One service action in an activity rule: a service name, a ServiceState value and a Wait flag.
 */
namespace ZaldeLio
{
   public interface IServiceActionInfo
   {
      string Name { get; set; }
      MibeNo.ServiceState ServiceState { get; set; }
      bool Wait { get; set; }
   }
}
