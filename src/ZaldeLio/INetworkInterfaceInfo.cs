/*
 * Two views of a network adapter. INetworkInterfaceInfo carries its MAC address, name and ID, the
 * NetworkInfoID that links it to an INetworkInfo, its type with wired, wireless, type and device
 * checks, and its connection state.
 */
namespace ZaldeLio
{
   public interface INetworkInterfaceInfo
   {
      string MACAddress { get; }
      string Name { get; }
      int ID { get; }
      int NetworkInfoID { get; }
      INetworkInterfaceType NetworkInterfaceType { get; }
      bool IsWireless();
      bool IsWired();
      bool IsType(MibeNo.NetworkInterfaceType_Type networkInterfaceType_Type);
      bool IsDevice(MibeNo.NetworkInterfaceType_Device networkInterfaceType_Device);
      string DisplayNetworkInterfaceType { get; set; }
      bool Connected { get; }
      string Dump();
   }

   /// <summary>
   /// Adds IP address, gateway and subnet settings, link speeds in each direction, and wireless
   /// mode, band and signal strength.
   /// </summary>
   public interface INetworkInterfaceInfoDetailed : INetworkInterfaceInfo
   {
      string IPV4Address { get; }
      string IPV6Address { get; }
      string DefaultGateway { get; }
      string SubnetMask { get; }
      int LinkSpeedUp { get; }
      int LinkSpeedDown { get; }

      MibeNo.WirelessLinkMode WirelessLinkMode { get; }
      MibeNo.APBand WirelessAPBand { get; }
      int WirelessSignalstrength { get; }
      /// <summary>
      /// The new modifier hides the base IsType. A call made through this interface binds here,
      /// while a call made through INetworkInterfaceInfo binds to the base member, so an
      /// implementer may map the two separately.
      /// </summary>
      new bool IsType(MibeNo.NetworkInterfaceType_Type networkInterfaceType_Type);
   }
}
