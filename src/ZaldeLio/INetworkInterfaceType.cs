/*
 * Pairs an interface's type with its device kind, with checks for either one and Dump for a text
 * form.
 */
namespace ZaldeLio
{
   public interface INetworkInterfaceType
   {
      MibeNo.NetworkInterfaceType_Type InterfaceType { get; }
      MibeNo.NetworkInterfaceType_Device InterfaceDevice { get; }
      bool IsType(MibeNo.NetworkInterfaceType_Type networkInterfaceType_Type);
      bool IsDevice(MibeNo.NetworkInterfaceType_Device networkInterfaceType_Device);
      string Dump();
   }
}
