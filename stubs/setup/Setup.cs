// Stands in for a product installer (.exe) that auto-update downloads and the UpdateManager plugin (047) runs.
// It records its run (its arguments) in Setup.log in its own folder and exits 0, as a finished install does.
using System;
using System.IO;

internal static class Setup
{
    private static int Main(string[] args)
    {
        string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setup.log");
        File.AppendAllText(log, $"{DateTime.Now:s} installed by {Path.GetFileName(typeof(Setup).Assembly.Location)} {string.Join(" ", args)}{Environment.NewLine}");
        return 0;
    }
}
