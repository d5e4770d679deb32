/*
 * One entry in a multi-interface priority order: a priority number tied to an interface type and
 * MAC address.
 */
namespace ZaldeLio
{
   public interface IMultiInterfacePriority
   {
      int PriorityNumber { get; }

      MibeNo.NetworkInterfaceType_Type NetworkInterfaceType_Type { get; }

      string MACAddress { get; }

      string Dump();
   }
}
