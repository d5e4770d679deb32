/*
 * Describes one network: identity, connection state, IP addresses, settable up and down bandwidth,
 * last connection time, and a settable Dirty flag.
 */
using System;

namespace ZaldeLio
{
   public interface INetworkInfo
   {
      string MACAddress { get; }
      string Name { get; }
      string DisplayName { get; set; }
      int ID { get; }
      bool Connected { get; }
      string IPV4Address { get; }
      string IPV6Address { get; }
      long BandwidthUp { get; set; }
      long BandwidthDown { get; set; }
      DateTime TimeLastConnected { get; }
      bool Dirty { get; set; }
      string Dump();
   }
}
