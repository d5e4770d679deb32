using System;

namespace ZaldeLio
{
   public interface IBandwidthSnapshot
   {
      long Bandwidth { get; set; }
      long Rate { get; set; } //rate since last snapshot, so can calculate bandwidth/s
      DateTime LastSnapshot { get; }
      /// <summary>
      /// Any implementing class already satisfies this through object.ToString.
      /// </summary>
      string ToString();
   }
}
