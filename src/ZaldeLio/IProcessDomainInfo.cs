/*
 * Describes one process or domain entry. It holds names, category, description and image path,
 * flags, rule state, priority, bandwidth limits, IBandwidthSnapshot values for used and dropped
 * traffic in each direction, and NumberList latency values, all settable.
 * UpdateBandwidthAndLatency takes six current figures in one call. The internal
 * IProcessDomainRateTracking has a rate tracking switch and a method that takes and returns lists
 * of these entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZaldeLio
{
   /// <summary>
   /// Type tells whether an entry is a process or a domain.
   /// </summary>
   public enum ProcessDomainType
   {
      eProcess,
      eDomain
   }

   public interface IProcessDomainInfo
   {
      string Name { get; set; } 
      string Category { get; set; } 
      string Description { get; set; } 
      string ImagePath { get; set; } 
      ProcessDomainType Type { get; set; }
      bool Active { get; set; }
      int NetworkInterfaceInfoID { get; set; }  //used to link to INetworkInterfaceInfo class
      bool Hidden { get; set; } //when hidden is true then don't display in apps UI
      bool Pinned { get; set; } //when pinned is true then don't remove from UI 
      MibeNo.RuleState RuleState { get; set; }
      int Priority { get; set; }
      int BandwidthLimitUp { get; set; }
      int BandwidthLimitDown { get; set; }
      IBandwidthSnapshot BandwidthUp { get; set; }
      IBandwidthSnapshot BandwidthDown { get; set; }
      IBandwidthSnapshot BandwidthDroppedUp { get; set; }
      IBandwidthSnapshot BandwidthDroppedDown { get; set; }
      /// <summary>
      /// Arguments come as up, down pairs, in the order usage, dropped, latency, so callers must
      /// keep that exact order because all six are longs and a swap still compiles.
      /// </summary>
      void UpdateBandwidthAndLatency(long lCurrentBandwidthUsageUp, long lCurrentBandwidthUsageDown, long lCurrentBandwidthDroppedUp, long lCurrentBandwidthDroppedDown, long lAverageLatencyUp, long lAverageLatencyDown);
      NumberList AverageLatencyUp { get; set; }
      NumberList AverageLatencyDown { get; set; }
      string ToString();
   }

   /// <summary>
   /// Internal, so only this assembly sees it. It carries its own EnableRateTracking, separate from
   /// the one on IRulesManager.
   /// </summary>
   internal interface IProcessDomainRateTracking
   {
      bool EnableRateTracking { get; set; }
      List<IProcessDomainInfo> ProcessForRate(List<IProcessDomainInfo> listProcessDomainInfo);
   }
}
