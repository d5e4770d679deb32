using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.AutoUpdate.Common;
using Torritix.Client.Framework.AutoUpdate.Interfaces;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Downloader.BITSDownloader;
using Torritix.Client.Framework.Downloader.Interfaces;
using Torritix.Client.Framework.Security.Interfaces;

namespace Torritix.Client.Framework.AutoUpdate.Plugin
{
    /// <summary>
    /// Keeps a registered product current: polls the update site for the product's signed manifest, downloads and
    /// verifies the installer it names, and queues that installer for the product's UpdateManager service.
    /// </summary>
    [Torritix.Client.Framework.Common.Annotations.Plugin("3f2b1c7e-5d4a-4e8b-9c61-7a0d2e4f8b13", "AutoUpdatePlugin", Category = Category.AppsAutoUpdate)]
    public class AutoUpdatePlugin : BaseAgentPlugin, IAutoUpdate
    {
        private const string _Bootstrapper = "Software\\Torritix\\AutoUpdatePlugin\\Bootstrapper";

        private static readonly TimeSpan _ManifestTimeout = TimeSpan.FromMinutes(1);

        private static readonly TimeSpan _DownloadTimeout = TimeSpan.FromMinutes(30);

        private readonly IDownloader _Downloader = FileDownloader.Instance;

        private readonly ILogger _DownloaderLog = FileDownloader.Instance;

        private readonly ConcurrentDictionary<string, TaskCompletionSource<DownloadEventArgs>> _DownloadsEnded = new ConcurrentDictionary<string, TaskCompletionSource<DownloadEventArgs>>();

        private readonly object _Work = new object();

        private Timer _PollTimer;

        private Uri _CdnUri;

        private string _ManifestFileName;

        private ISslCertVerifier _SslCertVerifier;

        private IJsonSigningVerifier _ManifestVerifier;

        private IFileSigningVerifier _FileVerifier;

        private RegistrationRebootSettings _RebootSettings;

        private ReleaseManifest _Release;

        private string _InstallerPath;

        private AutoUpdateStatus _Status = AutoUpdateStatus.WaitingForRegistration;

        public AutoUpdatePlugin(IAgent agent) : base(agent, "AutoUpdate")
        {
            _Downloader.DownloadComplete += DownloadEnded;
            _Downloader.DownloadError += DownloadEnded;
            _DownloaderLog.LogEntryRequest += (sender, e) => Log.Write((Log.LogMsgType)Enum.Parse(typeof(Log.LogMsgType), e.Level.ToString()), e.ModuleId + ": " + e.Entry);
        }

        public bool IsAutoUpdateEnabled { get; set; } = true;

        public int PollingInterval { get; set; } = (int)TimeSpan.FromDays(1).TotalSeconds;

        public int InitialCheckForUpdateDelay { get; set; } = (int)TimeSpan.FromMinutes(5).TotalSeconds;

        public IProductExperienceSettings Settings { get; set; } = new ProductExperienceSettings();

        public bool EnableTriggeredStates { get; set; }

        public event EventHandler<IAutoUpdateStatusArgs> AutoUpdateStatusEvent;

        public event EventHandler<IAutoUpdateErrorArgs> AutoUpdateErrorEvent;

        public void RegisterForUpdates(string registrationName, string cdnUri, string manifestFileName,
            ISslCertVerifier sslCertVerifier, IJsonSigningVerifier manifestCertificateVerifier, IFileSigningVerifier fileCertificateVerifier,
            RegistrationRebootSettings registrationRebootSettingsOverride = null,
            Func<IProductUpgradeCheckInfo, IReleaseInfo> productUpgradeCheckCallback = null)
        {
            RegisterForUpdates(registrationName, new Uri(cdnUri), manifestFileName, sslCertVerifier, manifestCertificateVerifier, fileCertificateVerifier,
                registrationRebootSettingsOverride, productUpgradeCheckCallback);
        }

        public void RegisterForUpdates(string registrationName, Uri cdnUri, string manifestFileName,
            ISslCertVerifier sslCertVerifier, IJsonSigningVerifier manifestCertificateVerifier, IFileSigningVerifier fileCertificateVerifier,
            RegistrationRebootSettings registrationRebootSettingsOverride = null,
            Func<IProductUpgradeCheckInfo, IReleaseInfo> productUpgradeCheckCallback = null)
        {
            lock (SyncObject)
            {
                _CdnUri = SiteAddress(cdnUri);
                _ManifestFileName = manifestFileName;
                _SslCertVerifier = sslCertVerifier;
                _ManifestVerifier = manifestCertificateVerifier;
                _FileVerifier = fileCertificateVerifier;
                _RebootSettings = registrationRebootSettingsOverride ?? new RegistrationRebootSettings();
            }

            Log.Write(Log.LogMsgType.Info, $"{registrationName} registered for updates from {cdnUri}");
            RaiseStatus(AutoUpdateStatus.Initialized);
            lock (SyncObject)
            {
                _PollTimer?.Dispose();
                _PollTimer = new Timer(state => ScheduledPoll(), null, Milliseconds(InitialCheckForUpdateDelay), Milliseconds(PollingInterval));
            }
        }

        public void RaiseTrigger(StateTrigger trigger)
        {
            switch (trigger)
            {
                case StateTrigger.Poll:
                    Task.Run(() => Run(Poll, AutoUpdateError.CheckForUpdateThrewException));
                    break;
                case StateTrigger.DownloadAndInstallRequested:
                    Task.Run(() => Run(Download, AutoUpdateError.DownloadAndInstallThrewException));
                    break;
                case StateTrigger.Install:
                    Task.Run(() => Run(Install, AutoUpdateError.DownloadAndInstallThrewException));
                    break;
            }
        }

        protected override string GetPluginState()
        {
            return _Status.ToString();
        }

        protected override void OnPluginStopping()
        {
            lock (SyncObject)
            {
                _PollTimer?.Dispose();
                _PollTimer = null;
            }
        }

        /// <summary>
        /// The address of the update site on this machine: the registered one, unless an entry of this plugin's
        /// .dll.config maps its beginning to another (key: the registered beginning, value: the one to use).
        /// </summary>
        private static Uri SiteAddress(Uri cdnUri)
        {
            var sites = ConfigurationManager.OpenExeConfiguration(typeof(AutoUpdatePlugin).Assembly.Location).AppSettings.Settings;
            foreach (KeyValueConfigurationElement site in sites)
            {
                if (cdnUri.AbsoluteUri.StartsWith(site.Key, StringComparison.OrdinalIgnoreCase))
                {
                    return new Uri(site.Value + cdnUri.AbsoluteUri.Substring(site.Key.Length));
                }
            }
            return cdnUri;
        }

        private static long Milliseconds(int seconds)
        {
            // the longest wait a timer takes
            return Math.Min(seconds * 1000L, uint.MaxValue - 1L);
        }

        private void ScheduledPoll()
        {
            if (IsAutoUpdateEnabled)
            {
                Run(Poll, AutoUpdateError.CheckForUpdateThrewException);
            }
        }

        private void Run(Action step, AutoUpdateError failure)
        {
            try
            {
                lock (_Work)
                {
                    step();
                }
            }
            catch (Exception ex)
            {
                Log.Error($"AutoUpdate: {step.Method.Name} failed: {ex}");
                RaiseError(failure);
            }
        }

        /// <summary>
        /// Gets the manifest, verifies it and tells whether it offers a newer release.
        /// </summary>
        private void Poll()
        {
            RaiseStatus(AutoUpdateStatus.PollForAvailableUpdates);
            _Release = null;
            Directory.CreateDirectory(Settings.ManifestDownloadsDirectory);
            string manifest = Path.Combine(Settings.ManifestDownloadsDirectory, _ManifestFileName);
            var source = new Uri(_CdnUri.AbsoluteUri.TrimEnd('/') + "/" + _ManifestFileName);
            try
            {
                Fetch(source, manifest);

                // the detached signature the trust provider reads beside a file on this machine (inside the file on
                // Windows); without one the manifest is unsigned
                File.Delete(manifest + ".p7s");
                try
                {
                    Fetch(new Uri(source.AbsoluteUri + ".p7s"), manifest + ".p7s");
                }
                catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                {
                }
            }
            catch (WebException ex) when (ex.Status == WebExceptionStatus.Timeout)
            {
                RaiseError(AutoUpdateError.CheckForUpdateTimedOut);
                return;
            }

            if (!_ManifestVerifier.Verify(manifest, out string json))
            {
                Log.Error("AutoUpdate: the manifest " + source + " is not signed by the publisher");
                RaiseError(AutoUpdateError.ManifestValidationError);
                return;
            }

            var release = ReleaseManifest.Parse(json);
            if (!release.IsNewerThanInstalled(AppDomain.CurrentDomain.BaseDirectory))
            {
                RaiseStatus(AutoUpdateStatus.UpToDate);
                return;
            }

            _Release = release;
            RaiseStatus(AutoUpdateStatus.UpdateAvailable);
            if (!EnableTriggeredStates)
            {
                Download();
            }
        }

        private void Fetch(Uri source, string path)
        {
            var request = (HttpWebRequest)WebRequest.Create(source);
            request.Timeout = (int)_ManifestTimeout.TotalMilliseconds;
            request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => _SslCertVerifier.Verify(certificate, chain, errors);
            using (var response = request.GetResponse())
            using (var body = response.GetResponseStream())
            using (var file = File.Create(path))
            {
                body.CopyTo(file);
            }
        }

        /// <summary>
        /// Downloads the installer of the release found by the last poll and verifies it.
        /// </summary>
        private void Download()
        {
            var release = _Release;
            if (release == null)
            {
                RaiseError(AutoUpdateError.Cancelled);
                return;
            }

            RaiseStatus(AutoUpdateStatus.Downloading);
            Directory.CreateDirectory(Settings.InstallerDownloadsDirectory);
            var file = new FileDownload
            {
                SourceUrl = _CdnUri.AbsoluteUri.TrimEnd('/') + "/" + release.FileName,
                DestinationFileName = Path.Combine(Settings.InstallerDownloadsDirectory, release.FileName),
                HashType = VerificationCodeType.Sha256,
                Hash = release.Hash
            };
            JobContext job = _Downloader.Download("AutoUpdate " + release.FileName, file, null);
            if (job == null)
            {
                RaiseError(AutoUpdateError.InstallableItemDownloadError);
                return;
            }

            var ended = _DownloadsEnded.GetOrAdd(job.JobId, id => new TaskCompletionSource<DownloadEventArgs>()).Task;
            if (!ended.Wait(_DownloadTimeout))
            {
                _Downloader.CancelJob(job);
                RaiseError(AutoUpdateError.DownloadTimedOut);
                return;
            }

            _DownloadsEnded.TryRemove(job.JobId, out _);
            if (!ended.Result.IsTransferComplete)
            {
                Log.Error($"AutoUpdate: download of {file.SourceUrl} failed: {ended.Result.ErrorReason}");
                RaiseError(AutoUpdateError.InstallableItemDownloadError);
                return;
            }

            if (!ended.Result.IsChecksumValidationSuccessful || !_FileVerifier.Verify(file.DestinationFileName))
            {
                Log.Error("AutoUpdate: the installer " + file.SourceUrl + " is not the one the manifest names, or not signed by the publisher");
                File.Delete(file.DestinationFileName);
                RaiseError(AutoUpdateError.InstallableItemValidationError);
                return;
            }

            _InstallerPath = file.DestinationFileName;
            RaiseStatus(AutoUpdateStatus.DownloadComplete);
            if (!EnableTriggeredStates)
            {
                Install();
            }
        }

        private void DownloadEnded(object sender, DownloadEventArgs e)
        {
            _DownloadsEnded.GetOrAdd(e.JobId, id => new TaskCompletionSource<DownloadEventArgs>()).TrySetResult(e);
        }

        /// <summary>
        /// Queues the downloaded installer for the UpdateManager service of this product (as 047 reads its queue:
        /// DPAPI with the SHA-256 of the seed as entropy) and starts that service.
        /// </summary>
        private void Install()
        {
            var release = _Release;
            if (_InstallerPath == null || release == null)
            {
                RaiseError(AutoUpdateError.Cancelled);
                return;
            }

            var item = new ExecutionInfo
            {
                FilePath = _InstallerPath,
                Arguments = release.Arguments,
                Hash = release.Hash,
                HashType = HashType.Sha256,
                RebootEnabled = _RebootSettings.RebootDialogEnabled,
                SnoozeNagFrequency = _RebootSettings.SnoozeNagFrequency,
                ForceRebootTime = _RebootSettings.ForceRebootTime,
                MaxSnoozes = _RebootSettings.MaxSnoozes
            };
            var queue = new MemoryStream();
            new BinaryFormatter().Serialize(queue, new Queue<ExecutionInfo>(new[] { item }));
            string product = Agent.ServiceName;
            byte[] seed = Encoding.UTF8.GetBytes(product + "Seed");
            using (var sha = SHA256.Create())
            using (var hklm = Common.Utilities.RegistryHelper.GetRegBaseKey(HelperMethods.GetOsArchitecture()))
            using (var key = hklm.CreateSubKey(_Bootstrapper))
            {
                key.SetValue(product, ProtectedData.Protect(queue.ToArray(), sha.ComputeHash(seed), DataProtectionScope.LocalMachine), RegistryValueKind.Binary);
                key.SetValue(product + "Seed", seed, RegistryValueKind.Binary);
                key.Flush();
            }

            _InstallerPath = null;
            RaiseStatus(AutoUpdateStatus.Upgrading);
            try
            {
                using (var service = new ServiceController(product + "UpdateManagerService"))
                {
                    service.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Error($"AutoUpdate: {product}UpdateManagerService did not start: {ex.Message}");
                RaiseError(AutoUpdateError.UpgradeSetupError);
            }
        }

        private void RaiseStatus(AutoUpdateStatus status)
        {
            _Status = status;
            Log.Write(Log.LogMsgType.Info, "AutoUpdate: " + status);
            AutoUpdateStatusEvent?.Invoke(this, new AutoUpdateStatusArgs(status));
        }

        private void RaiseError(AutoUpdateError error)
        {
            Log.Write(Log.LogMsgType.Warning, "AutoUpdate error: " + error);
            AutoUpdateErrorEvent?.Invoke(this, new AutoUpdateErrorArgs(error));
        }
    }
}
