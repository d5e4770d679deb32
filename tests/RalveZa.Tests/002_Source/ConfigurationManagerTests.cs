using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using LorveVan;
using Xunit;

namespace RalveZa.Tests.Source
{
    [CollectionDefinition(nameof(ConfigurationManagerTests), DisableParallelization = true)]
    public sealed class ConfigurationManagerCollection
    {
    }

    /// <summary>
    /// ConfigurationManager keeps static state and writes %ProgramData%\Torritix\RalveZa\Production\AppConfig: each test
    /// runs it in an AppDomain of its own, apart from the other tests.
    /// </summary>
    [Collection(nameof(ConfigurationManagerTests))]
    public class ConfigurationManagerTests : IDisposable
    {
        static readonly string _Current = Path.Combine(ApplicationData.EnvironmentFolder, "AppConfig", "Current");
        static readonly string _Schedule = Path.Combine(ApplicationData.EnvironmentFolder, "AppConfig", "Schedule", "Scheduler.dat");
        readonly string _Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        readonly string _Installed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppConfig", "AppConfigSettings.cab");

        public void Dispose()
        {
            Directory.Delete(_Folder, true);
            File.Delete(_Installed);
            File.Delete(_Schedule);
        }

        [Fact]
        public void InstalledCabMergesDefaultLobAndPlatformConfigsIntoCurrent()
        {
            // The WMI repository makes this machine a "Latitude 7420" with SKU 0A5C.
            Directory.CreateDirectory(Path.GetDirectoryName(_Installed));
            File.Copy(Cab("Level", true), _Installed, true);
            File.Delete(Path.Combine(_Current, "Metadata.xml"));

            RunInDomain(null, () => ConfigurationManager.Initialize());

            var suggestions = XDocument.Load(Path.Combine(_Current, "Suggestions.xml")).Descendants("Property").ToDictionary(p => (string)p.Attribute("Name"), p => (string)p.Element("Value"));
            Assert.Equal("lob", suggestions["Level"]);
            Assert.Equal("platform", suggestions["Source"]);
            Assert.Equal("default", suggestions["Kept"]);
            Assert.Equal("Platform0A5C", (string)XDocument.Load(Path.Combine(_Current, "Metadata.xml")).Root.Element("PlatformConfig"));
        }

        [Fact]
        public void BuiltCabListsThePluginsOfTheBuiltInConfig()
        {
            // The CAB the build installs (out/AppConfig) must keep the plugin list of DefaultConfig, which it replaces.
            Directory.CreateDirectory(Path.GetDirectoryName(_Installed));
            File.Copy(Path.Combine(Root(), "out/AppConfig/AppConfigSettings.cab"), _Installed, true);
            File.Delete(Path.Combine(_Current, "Metadata.xml"));

            RunInDomain(null, () => ConfigurationManager.Initialize());

            var plugins = new DefaultConfig().Groups.Single(g => g.Name == "Plugins").Properties.Single().ValueList.Values.Select(v => v.Text);
            Assert.Equal(plugins, XDocument.Load(Path.Combine(_Current, "Plugins.xml")).Descendants("Value").Select(v => v.Value));
            Assert.Equal("DefaultConfig", (string)XDocument.Load(Path.Combine(_Current, "Metadata.xml")).Root.Element("DefaultConfig"));
        }

        [Fact]
        public void DownloadedSignedCabUpdatesCurrentAndMetadata()
        {
            RunInDomain(null, () => ConfigurationManager.Initialize());

            Assert.True(Download(Cab("Fresh", true)));

            Assert.Contains("Fresh", File.ReadAllText(Path.Combine(_Current, "Suggestions.xml")));
            Assert.NotEmpty((string)XDocument.Load(Path.Combine(_Current, "Metadata.xml")).Root.Element("Checksum"));
        }

        [Fact]
        public void DownloadedCabChangedAfterSigningIsRefusedAndCurrentKept()
        {
            RunInDomain(null, () => ConfigurationManager.Initialize());
            string before = CurrentSuggestions();
            string cab = Cab("Refused", true);
            byte[] bytes = File.ReadAllBytes(cab);
            bytes[5] ^= 1;
            File.WriteAllBytes(cab, bytes);

            Assert.True(Download(cab));

            Assert.Equal(before, CurrentSuggestions());
        }

        [Fact]
        public void ARefusedRetryRegistersTheNextRetry()
        {
            // the retry of an earlier refused download, due when the service starts
            Directory.CreateDirectory(Path.GetDirectoryName(_Schedule));
            File.WriteAllText(_Schedule, $"<Events><Event AppID='LorveVan.ConfigurationManager' EventID='2' RecurrenceType='OneTimeOnly' TimeOfDay='00:00:00' CreatedTime='{DateTime.Now.AddDays(-1):o}' ExactTime='{DateTime.Now:o}' /></Events>");

            Assert.True(Download(Cab("Retried", false), () =>
            {
                ConfigurationManager.Initialize();
                ConfigurationManager.SetupAutoUpdate();
                var scheduler = Torritix.Obviria.Scheduler.Scheduler.GetScheduler(_Schedule);
                AppDomain.CurrentDomain.SetData("result", SpinWait.SpinUntil(() => scheduler.GetEvents(typeof(ConfigurationManager).FullName).Any(e => e.ExactTime > DateTime.Now.AddHours(23)), TimeSpan.FromSeconds(30)));
            }));
        }

        /// <summary><paramref name="action"/> (StartDownloadAsync by default) with the download address pointed at a local server that serves <paramref name="cab"/>.</summary>
        bool Download(string cab, CrossAppDomainDelegate action = null)
        {
            int port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            listener.GetContextAsync().ContinueWith(request =>
            {
                byte[] bytes = File.ReadAllBytes(cab);
                request.Result.Response.OutputStream.Write(bytes, 0, bytes.Length);
                request.Result.Response.Close();
            });
            string config = Path.Combine(_Folder, "service.config");
            File.WriteAllText(config, $"<configuration><appSettings><add key='AppConfigSettingsUrl' value='http://localhost:{port}/AppConfigSettings.cab'/></appSettings></configuration>");
            try
            {
                return (bool)RunInDomain(config, action ?? (() => AppDomain.CurrentDomain.SetData("result", ConfigurationManager.StartDownloadAsync(CancellationToken.None).Result)));
            }
            finally
            {
                listener.Close();
            }
        }

        /// <summary>The files of Current\ and the group the refused CAB carries.</summary>
        static string CurrentSuggestions()
        {
            string suggestions = Path.Combine(_Current, "Suggestions.xml");
            return string.Join(",", Directory.GetFiles(_Current).Select(Path.GetFileName).OrderBy(name => name)) + (File.Exists(suggestions) ? File.ReadAllText(suggestions) : null);
        }

        static object RunInDomain(string configurationFile, CrossAppDomainDelegate action)
        {
            var setup = AppDomain.CurrentDomain.SetupInformation;
            setup.ConfigurationFile = configurationFile ?? setup.ConfigurationFile;
            AppDomain domain = AppDomain.CreateDomain("ConfigurationManager", null, setup);
            try
            {
                domain.DoCallBack(action);
                return domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>An AppConfigSettings.cab: default, LOB (Latitude) and platform (0A5C) configs, signed inside as the build signs it.</summary>
        string Cab(string level, bool signed)
        {
            string folder = Directory.CreateDirectory(Path.Combine(_Folder, level + signed)).FullName;
            File.WriteAllText(Path.Combine(folder, "IndexConfig.xml"), "<Manifest><ConfigMap appVersion='1.0'>Version</ConfigMap></Manifest>");
            File.WriteAllText(Path.Combine(folder, "Version.xml"), "<Configuration><Group Name='DefaultConfig'><Property Name='Default'><Value>Default</Value></Property></Group>"
                + "<Group Name='ConfigByLOB'><Property Name='Latitude'><Value>Lob</Value></Property></Group>"
                + "<Group Name='ConfigByPlatform'><Property Name='0A5C'><Value>Platform0A5C</Value></Property></Group></Configuration>");
            File.WriteAllText(Path.Combine(folder, "Default.xml"), $"<Configuration><Group Name='Suggestions'><Property Name='{level}'><Value>default</Value></Property>"
                + "<Property Name='Source'><Value>default</Value></Property><Property Name='Kept'><Value>default</Value></Property></Group></Configuration>");
            File.WriteAllText(Path.Combine(folder, "Lob.xml"), $"<Configuration><Group Name='Suggestions'><Property Name='{level}'><Value>lob</Value></Property></Group></Configuration>");
            File.WriteAllText(Path.Combine(folder, "Platform0A5C.xml"), "<Configuration><Group Name='Suggestions'><Property Name='Source'><Value>platform</Value></Property></Group></Configuration>");

            string cab = Path.Combine(folder, "AppConfigSettings.cab");
            Run("gcab", $"-c -n \"{cab}\" " + string.Join(" ", Directory.GetFiles(folder, "*.xml").Select(f => $"\"{f}\"")));
            if (signed)
            {
                Run("sh", $"\"{Root()}/stubs/signing/sign.sh\" -e \"{cab}\"");
            }
            return cab;
        }

        static string Root()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs/signing/sign.sh")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            return root;
        }

        static void Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
