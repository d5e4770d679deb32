/*
 * Shares two WMI watchers, one for process start traces and one for process stop traces, among
 * every caller through static counts of registered callbacks. Adding a callback subscribes it and
 * starts its watcher when the count goes from zero to one. Removing a callback unsubscribes it and
 * stops the watcher when the count drops from one to zero. A single lock guards both watchers and
 * both counts, and each Remove should follow a matching Add of the same kind.
 */
using System.Diagnostics.CodeAnalysis;
using System.Management;

namespace LorveVan.ManagementEvent
{
  [ExcludeFromCodeCoverage]
  public sealed class ProcessWatcher
  {
    // Some object instance comparison is performed for ManagementEventWatcher for which the object must not live across instance.
    // Using the "readonly" keyword will prevent accidental reassignment.
    private static readonly ManagementEventWatcher _StartWatcher = new ManagementEventWatcher("SELECT ProcessName FROM Win32_ProcessStartTrace");
    private static readonly ManagementEventWatcher _StopWatcher = new ManagementEventWatcher("SELECT ProcessName FROM Win32_ProcessStopTrace");
    private static int _StartEventCount = 0;
    private static int _StopEventCount = 0;
    private static readonly object _EventLock = new object();

    public static void AddStartEventCallback(EventArrivedEventHandler function)
    {
      lock (_EventLock)
      {
        _StartWatcher.EventArrived += function;

        // Starts only for the first callback, so later adds join the already running watcher.
        if (_StartEventCount == 0)
        {
          _StartWatcher.Start();
        }

        _StartEventCount++;
      }
    }

    public static void RemoveStartEventCallback(EventArrivedEventHandler function)
    {
      lock (_EventLock)
      {
        _StartWatcher.EventArrived -= function;

        // With two callbacks, the first Remove sees a count of 2 and leaves the watcher running;
        // the second sees 1 and stops it.
        if (_StartEventCount == 1)
        {
          _StartWatcher.Stop();
        }

        _StartEventCount--;
      }
    }

    public static void AddStopEventCallback(EventArrivedEventHandler function)
    {
      lock (_EventLock)
      {
        _StopWatcher.EventArrived += function;

        if (_StopEventCount == 0)
        {
          _StopWatcher.Start();
        }

        _StopEventCount++;
      }
    }

    public static void RemoveStopEventCallback(EventArrivedEventHandler function)
    {
      lock (_EventLock)
      {
        _StopWatcher.EventArrived -= function;

        if (_StopEventCount == 1)
        {
          _StopWatcher.Stop();
        }

        _StopEventCount--;
      }
    }
  }
}
