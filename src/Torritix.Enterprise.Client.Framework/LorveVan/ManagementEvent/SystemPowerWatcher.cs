using System.Diagnostics.CodeAnalysis;
using System.Management;

using Torritix.Obviria.Interop;

namespace LorveVan.ManagementEvent
{
  /// <summary>
  /// Watches for and notifies of WMI Win32_PowerManagementEvent events
  /// </summary>
  [ExcludeFromCodeCoverage]
  public sealed class SystemPowerWatcher
  {
    // Some object instance comparison is performed for ManagementEventWatcher for which the object must not live across instance.
    // Using the "readonly" keyword will prevent accidental reassignment.
    private static readonly ManagementEventWatcher _Watcher = new ManagementEventWatcher(new WqlEventQuery("Win32_PowerManagementEvent"));
    /// <summary>
    /// This holds the number of Add calls not yet matched by a Remove. It decides when the watcher
    /// starts and stops, and is changed only under _EventLock.
    /// </summary>
    private static int _EventCount = 0;
    private static readonly object _EventLock = new object();

    /// <summary>
    /// Callback will be invoked when system battery mode changes (e.g. plugged in or running off battery)
    /// </summary>
    /// <param name="function"></param>
    public static void AddEventArrivedCallback(EventArrivedEventHandler function)
    {
      lock (_EventLock)
      {
        _Watcher.EventArrived += function;

        // The watcher starts on the transition from zero to one subscriber. Further callbacks join
        // the running watcher.
        if (_EventCount == 0)
        {
          _Watcher.Start();
        }

        _EventCount++;
      }
    }

    /// <summary>
    /// Removes call back that was previously added
    /// </summary>
    /// <param name="function"></param>
    public static void RemoveEventArrivedCallback(EventArrivedEventHandler function)
    {
      lock (_EventLock)
      {
        _Watcher.EventArrived -= function;

        // The watcher stops only when the count drops from one to zero, so remaining subscribers
        // keep receiving events.
        if (_EventCount == 1)
        {
          _Watcher.Stop();
        }

        _EventCount--;
      }
    }

    /// <summary>
    /// Reports if system is running in on ac or battery mode
    /// </summary>
    /// <returns></returns>
    public static bool IsSystemPluggedIn()
    {
      // This returns false if the status query fails or the line status is anything other than
      // Online, including unknown.
      return Kernel.GetSystemPowerStatus(out Kernel.SystemPowerStatus powerStatus) && powerStatus.LineStatus == Kernel.ACLineStatus.Online;
    }
  }
}
