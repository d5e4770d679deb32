using System;
using System.ComponentModel;
using System.Diagnostics;
using Torritix.Obviria.Interop;
using Torritix.Obviria.Logger;

namespace LorveVan
{
  /// <summary>
  /// Runs work for the user logged on to the console: a program (LaunchProcess) or an action (Execute); tells whether a
  /// user is logged on to the console (HasActiveUserConsole) and when one logs on or off (EventOccurred).
  /// Under Mono there is no console session token to take: both run in the service's own process context.
  /// </summary>
  public static class LogonUser
  {
    private static readonly ILog _Logger = LogManager.GetLogger(typeof(LogonUser));

    /// <summary>
    /// Raised when a user logs on or off, locks or unlocks the console session.
    /// </summary>
    public static event EventHandler<LogonEventArgs> EventOccurred;

    /// <summary>
    /// Whether a user is logged on to the console session.
    /// </summary>
    public static bool HasActiveUserConsole()
    {
      return WtsAPI.WTSQueryUserToken(Kernel.WTSGetActiveConsoleSessionId(), out _);
    }

    /// <summary>
    /// Starts a program; when waitForExit, waits for it and returns its exit code, else returns 0 once it started.
    /// Returns the Win32 error code, negated, when the program cannot be started.
    /// </summary>
    public static int LaunchProcess(string appPath, string args, bool waitForExit)
    {
      try
      {
        using (Process process = Process.Start(new ProcessStartInfo(appPath, args) { UseShellExecute = false }))
        {
          if (!waitForExit)
          {
            return 0;
          }

          process.WaitForExit();
          return process.ExitCode;
        }
      }
      catch (Win32Exception ex)
      {
        _Logger.Error($"LaunchProcess: {appPath} {args} could not be started", ex);
        return -ex.NativeErrorCode;
      }
    }

    /// <summary>
    /// Runs the action for the logged-on user, with the named privilege (empty: none).
    /// </summary>
    public static void Execute(Action action, string privilege)
    {
      _Logger.Debug($"Execute: with privilege '{privilege}'");
      action();
    }
  }
}
