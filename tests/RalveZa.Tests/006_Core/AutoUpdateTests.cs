using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.AutoUpdate.Interfaces;
using Torritix.Client.Framework.Common.LogFile;
using Torritix.Client.Framework.Security;
using Xunit;

namespace RalveZa.Tests.AutoUpdate
{
    // Mono's registry loses values written by tests running side by side: these run on their own.
    [CollectionDefinition("AutoUpdate", DisableParallelization = true)]
    public sealed class AutoUpdateCollection
    {
    }

    // The AutoUpdate agent plugin as the Update plugin (031) drives it, against the update-site stand-in.
    [Collection("AutoUpdate")]
    public sealed class AutoUpdateTests : IDisposable
    {
        private static readonly string _Out = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "out"));

        private readonly string _Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        private readonly string _Product = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);

        private readonly BlockingCollection<string> _Events = new BlockingCollection<string>();

        private Process _Site;

        private sealed class Agent : AgentService
        {
            public Agent(AgentConfigWindows config) : base(config)
            {
            }

            public void Begin() => OnStart(null);
        }

        public void Dispose()
        {
            _Site?.Kill();
        }

        private Agent NewAgent(string serviceName, string plugin)
        {
            var agent = new Agent(new AgentConfigWindows { ProductName = serviceName, LogRootFolder = _Folder, ServiceName = serviceName, LogFileScheme = RolloverScheme.Daily, PluginWildcards = new[] { plugin } });
            agent.Begin();
            return agent;
        }

        // Serves a copy of the site the build made (out/UpdateSite), changed by the test, and registers with it as 031 does.
        private IAutoUpdate Register(Action<string> changeSite)
        {
            string site = Directory.CreateDirectory(Path.Combine(_Folder, "site")).FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(_Out, "UpdateSite")))
            {
                File.Copy(file, Path.Combine(site, Path.GetFileName(file)));
            }
            changeSite(site);
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/Update/";
            port.Stop();
            _Site = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(_Out, "UpdateSite.exe")}\" \"{site}\" {url}") { UseShellExecute = false, RedirectStandardOutput = true });
            _Site.StandardOutput.ReadLine();

            var autoUpdate = (IAutoUpdate)NewAgent(_Product, "Torritix.Client.Framework.AutoUpdate.Plugin.dll").FindPluginByType(typeof(IAutoUpdate));
            autoUpdate.AutoUpdateStatusEvent += (sender, e) => _Events.Add(e.Status.ToString());
            autoUpdate.AutoUpdateErrorEvent += (sender, e) => _Events.Add(e.Error.ToString());
            autoUpdate.InitialCheckForUpdateDelay = 0;
            autoUpdate.EnableTriggeredStates = true;
            autoUpdate.Settings.ManifestDownloadsDirectory = Path.Combine(_Folder, "ManifestDownloads");
            autoUpdate.Settings.InstallerDownloadsDirectory = Path.Combine(_Folder, "InstallerDownloads");
            autoUpdate.RegisterForUpdates("UpdateRegistration", url.TrimEnd('/'), "RalveZa.UpdatePluginManifest.dll", new SslCertVerifier(),
                new JsonSigningManifestDllVerifier("RalveZa.UpdatePluginManifest.Resources.manifestData.json"), new PeAuthenticodeVerifier());
            return autoUpdate;
        }

        private static void Tamper(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            bytes[bytes.Length - 1] ^= 1;
            File.WriteAllBytes(file, bytes);
        }

        private void Expect(params string[] events)
        {
            foreach (string expected in events)
            {
                Assert.True(_Events.TryTake(out string actual, 30000), "no event after " + expected);
                Assert.Equal(expected, actual);
            }
        }

        [Fact]
        public void AnUpdateIsFoundDownloadedVerifiedQueuedAndInstalledByTheUpdateManager()
        {
            var autoUpdate = Register(site => { });
            Expect("Initialized", "PollForAvailableUpdates", "UpdateAvailable");

            autoUpdate.RaiseTrigger(StateTrigger.DownloadAndInstallRequested);
            Expect("Downloading", "DownloadComplete");
            autoUpdate.RaiseTrigger(StateTrigger.Install);
            Expect("Upgrading");

            // the UpdateManager service of the product installs what is queued when it starts
            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var queue = hklm.OpenSubKey(@"Software\Torritix\AutoUpdatePlugin\Bootstrapper"))
            {
                Assert.NotNull(queue.GetValue(_Product));
                hklm.CreateSubKey(@"Software\Torritix\AutoUpdatePlugin\UpdateManager").Dispose();
                NewAgent(_Product + "UpdateManagerService", "Torritix.Client.Framework.UpdateManager.Plugin.dll");
            }
            // the installer writes its record, then the UpdateManager deletes it
            string record = Path.Combine(_Folder, "InstallerDownloads", "Setup.log");
            for (int i = 0; i < 300 && (!File.Exists(record) || File.Exists(Path.Combine(_Folder, "InstallerDownloads", "RalveZaSetup.exe"))); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Contains("installed by RalveZaSetup.exe /quiet", File.ReadAllText(record));
        }

        [Fact]
        public void ATamperedInstallerIsRefused()
        {
            var autoUpdate = Register(site => Tamper(Path.Combine(site, "RalveZaSetup.exe")));
            Expect("Initialized", "PollForAvailableUpdates", "UpdateAvailable");

            autoUpdate.RaiseTrigger(StateTrigger.DownloadAndInstallRequested);

            Expect("Downloading", "InstallableItemValidationError");
            Assert.False(File.Exists(Path.Combine(_Folder, "InstallerDownloads", "RalveZaSetup.exe")));
        }

        [Fact]
        public void ATamperedManifestIsRefused()
        {
            Register(site => Tamper(Path.Combine(site, "RalveZa.UpdatePluginManifest.dll")));

            Expect("Initialized", "PollForAvailableUpdates", "ManifestValidationError");
        }
    }
}
