using System.Diagnostics;

namespace LorveVan
{
  /// <summary>
  /// Runs programs for the logged-on user. On Windows the service starts them in the user's session; here the
  /// service and the user are the same account, so the program starts as a child of the service.
  /// </summary>
  public static class LogonUser
  {
    /// <summary>
    /// Starts the program; returns its exit code when waiting for it, else 0.
    /// </summary>
    public static int LaunchProcess(string appPath, string args, bool waitForExit)
    {
      using (var process = Process.Start(new ProcessStartInfo(appPath, args) { UseShellExecute = false }))
      {
        if (!waitForExit)
        {
          return 0;
        }
        process.WaitForExit();
        return process.ExitCode;
      }
    }
  }
}
