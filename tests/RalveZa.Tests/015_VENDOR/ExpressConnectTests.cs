using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace RalveZa.Tests.ExpressConnect
{
    public class ExpressConnectTests
    {
        /// <summary>
        /// The Network plugin's stop (030 <c>OnStop</c>) clears the notification client while the ExpressConnect service is
        /// absent, in a process of its own (an exception that ends the notification thread ends its process).
        /// </summary>
        [Fact]
        public void ClearingTheNotificationClientWithoutTheServiceEndsTheNotificationThreadAndNotTheProcess()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string script = Path.Combine(folder, "Stop.cs");
            File.WriteAllText(script, @"
class Client : ExpressConnectApi.IExpressConnectNotifyClient { public void OnExpressConnectNotification(ExpressConnectApi.ExpressConnectEvent e) { } }
var expressConnect = ExpressConnectApi.ExpressConnectFactory.CreateExpressConnect(null, null, null);
expressConnect.NotificationClient = new Client();
System.Threading.Thread.Sleep(1500);
expressConnect.NotificationClient = null;
print(""stopped"");");
            var start = new ProcessStartInfo("csharp", $"-r:ExpressConnectApi.dll \"{script}\"")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["TMPDIR"] = folder;

            using (var process = Process.Start(start))
            {
                Assert.Equal("stopped", process.StandardOutput.ReadToEnd().Trim());
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
