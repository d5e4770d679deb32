using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.AutoUpdate;
using Torritix.Client.Framework.AutoUpdate.Interfaces;
using Torritix.Client.Framework.Security;
using Torritix.Enterprise.Client.Framework;
using LorveVan;
using RalveZa.Contract.Telemetry;

namespace RalveZa.Plugin.Update
{
    /// <summary>
    /// This class is responsible for Automatic Update of Torritix Optimizer. 
    /// DCF provides a "Software Update" plug-in, which checks for updates of the component. 
    /// If a new version of the component is found on the manifest, an update of the component is triggered.
    /// New version Binaries are downloaded from the Manifest URL and then installed.
    /// </summary>
    public class DcfUpdater
    {
        /// <summary>
        /// Gets instance of ILog to log information, warning or error massage into log file.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(DcfUpdater));

        /// <summary>
        /// To Lock certain code segment, can be accessed by multiple thread simultaneously.
        /// </summary>
        private static readonly object _Locker = new object();

        /// <summary>
        /// To send update telemetry events. 
        /// </summary>
        private readonly ITelemetry _ITelemetry;

        /// <summary>
        /// Event to send Update toast notification to UI
        /// </summary>
        public EventHandler DcfUpdaterToastEventHandler;

        /// <summary>
        /// Telemetry Tag for DOSU event
        /// </summary>
        private readonly EventTag _Tag = new EventTag("DO-Update");

        /// <summary>
        /// Gets or sets the task completion source to determine once the plugin has initialized.
        /// </summary>
        private readonly TaskCompletionSource<bool> _InitializeCompletion = new TaskCompletionSource<bool>();

        /// <summary>
        /// Property to check whether plug in has successfully initialized itself or not
        /// </summary>
        public Task InitializeTask => _InitializeCompletion.Task;

        /// <summary>
        /// Initializes a new instance of the <see cref="DcfUpdater"/> class.
        /// </summary>
        /// <param name="agent">Reference to the DCF agent.</param>
        /// <param name="cdnUrl">Url for CDN</param>
        public DcfUpdater(IAgent agent, string cdnUrl)
        {
            _Agent = agent;
            _CdnUrl = cdnUrl;
            _ITelemetry = Plugin<Update>.Instance.CommandRouter?.Get<ITelemetry>();
        }

        /// <summary>
        /// Gets DCF agent instance
        /// </summary>
        private IAgent _Agent { get; }

        /// <summary>
        /// Gets or sets Interface for DCF Update interface.
        /// </summary>
        private IAutoUpdate _AutoUpdate { get; set; }

        /// <summary>
        /// Gets URL for download location of Manifest.
        /// </summary>
        private string _CdnUrl { get; }

        /// <summary>
        /// Property to verify should download and install
        /// currently used after server sign out
        /// </summary>
        public bool ShouldDownloadAndInstalled { get; set; }

        // This is a function for logging the update errors.
        private void AutoUpdateErrorEvent(object sender, IAutoUpdateErrorArgs e)
        {
            lock (_Locker)
            {
                if (e == null)
                {
                    return;
                }

                SendUpdateTelemetryEvent(e.Error.ToString());
                Settings.UpdateInProgress.Value = false;
                _Logger.Error($"{nameof(AutoUpdateErrorEvent)}: Failed to check/update for new version:{e?.Error}");

                switch (e.Error)
                {
                    case AutoUpdateError.Cancelled:

                        if (Settings.UpdateAvailable.Value)
                        {
                            Settings.UpdateAvailable.Value = false;
                        }
                        break;
                    case AutoUpdateError.CheckForUpdateTimedOut:
                    case AutoUpdateError.CheckForUpdateThrewException:
                    case AutoUpdateError.DownloadTimedOut:
                    case AutoUpdateError.DownloadAndInstallThrewException:
                        Settings.UpdateAvailable.Value = true;
                        Settings.UpdateInProgress.Value = false;
                        DcfUpdaterToastEventHandler?.Invoke(UpdateToastEvents.Failure);
                        break;
                }
            }
        }

        // This is a function for logging the update status.
        private void AutoUpdateStatusEvent(object sender, IAutoUpdateStatusArgs e)
        {
            try
            {
                lock (_Locker)
                {
                    if (e == null)
                    {
                        return;
                    }

                    SendUpdateTelemetryEvent(e.Status.ToString());
                    _Logger.Info($"{nameof(AutoUpdateStatusEvent)}: Update plugin state has changed to {e?.Status}");
                    Settings.DcfAutoUpdateStatus.Value = e.Status;

                    switch (e.Status)
                    {
                        case AutoUpdateStatus.Initialized:
                            _InitializeCompletion?.TrySetResult(true);
                            break;
                        case AutoUpdateStatus.UpdateAvailable:
                            if (Settings.AutoApply.Value || ShouldDownloadAndInstalled)
                            {
                                ShouldDownloadAndInstalled = false;
                                Settings.UpdateInProgress.Value = true;
                                _AutoUpdate.RaiseTrigger(StateTrigger.DownloadAndInstallRequested);
                            }
                            else
                            {
                                // This can happen when Server setting AutoApply is off and UI started after DCF checked for update.
                                Settings.UpdateAvailable.Value = true;
                                DcfUpdaterToastEventHandler?.Invoke(UpdateToastEvents.Available);
                            }

                            break;
                        case AutoUpdateStatus.DownloadComplete:
                            _AutoUpdate.RaiseTrigger(StateTrigger.Install);
                            Settings.UpgradableVersion.Value = ApplicationData.Version.ToString();
                            break;
                        case AutoUpdateStatus.UpToDate:
                            bool wasUpdating = Settings.UpdateInProgress.Value;
                            Settings.UpdateAvailable.Value = false;
                            Settings.UpdateInProgress.Value = false;
                            if (!wasUpdating)
                            {
                                break;
                            }

                            _Logger.Info($" Torritix Optimizer upgraded to new version.");

                            if (Settings.UpdateFromUi.Value)
                            {
                                CallBridgeApp("ralveza.ui://toasthandler/navigate/OnBoardingNotCompleteToastInvoke");
                            }

                            DcfUpdaterToastEventHandler?.Invoke(UpdateToastEvents.Completed);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(AutoUpdateStatusEvent)}:Action on {e?.Status} event.", ex);
            }
        }

        /// <summary>
        /// Method to call bridge application indirectly using cmd.
        /// Because DCF doesnt have access of trusted installer.
        /// </summary>
        /// <param name="protocol">RalveZa ui protocol</param>
        private void CallBridgeApp(string protocol)
        {
            Regex regex = new Regex(@"^ralveza\.ui://[A-Za-z/]*$");
            Match match = regex.Match(protocol ?? string.Empty);
            if (!match.Success)
            {
                _Logger.Error($"{nameof(CallBridgeApp)}: launch protocol must be initialed with RalveZa UI protocol");
                return;
            }

            var fileName = System.Environment.SystemDirectory + "\\cmd.exe";
            var param = "/c start " + protocol;

            LogonUser.LaunchProcess(fileName, param, false);
        }

        /// <summary>
        /// To prepare and send DOSU event to server. 
        /// </summary>
        /// <param name="dosuStatus"></param>
        private void SendUpdateTelemetryEvent(string dosuStatus)
        {
            if (dosuStatus == null)
            {
                return;
            }

            var eventQuery = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("DOSU-Status", dosuStatus),
                new KeyValuePair<string, string>("DOCurrentVersion", ApplicationData.Version.ToString())
            };
            if (AutoUpdateStatus.UpToDate.ToString() == dosuStatus)
            {
                eventQuery.Add(new KeyValuePair<string, string>("DOPreviousVersion", Settings.UpgradableVersion.Value));
            }
            else
            {
                eventQuery.Add(new KeyValuePair<string, string>("DOUpgradableVersion", string.Empty));
            }

            _ITelemetry?.Send(new ComplexEvent(_Tag, eventQuery));
        }

        /// <summary>
        /// 1.	Find DCF update plugin.
        /// 2.	Register methods to be called for logging the related events.
        /// 3.	Get the registered manifest from the path. -pathLocalManifest
        /// 4.	Register for updates from the path (that was given in registration) at the intervals specified.
        /// 5.	Fire trigger event to get the manifest from the CDN for verification.
        /// 6.	It will checked for the update availability.
        /// </summary>
        internal bool RegisterForUpdates()
        {
            try
            {
                _AutoUpdate = (IAutoUpdate)_Agent.FindPluginByType(typeof(IAutoUpdate));

                if (_AutoUpdate == null)
                {
                    _Logger.Error($"{nameof(RegisterForUpdates)}: Failed to load DCF update plugin");
                    return false;
                }
                else if (_AutoUpdate.EnableTriggeredStates)
                {
                    _Logger.Info($"RegisterForUpdates:DCF registration for update is already initiated.");
                    return true;
                }

                var sslCertVerifier = new SslCertVerifier();
                var manifestDllVerifier = new JsonSigningManifestDllVerifier("RalveZa.UpdatePluginManifest.Resources.manifestData.json");
                var peAuthenticodeVerifier = new PeAuthenticodeVerifier();

                _AutoUpdate.AutoUpdateStatusEvent += AutoUpdateStatusEvent;
                _AutoUpdate.AutoUpdateErrorEvent += AutoUpdateErrorEvent;
                _AutoUpdate.PollingInterval = 99999999;
                _AutoUpdate.InitialCheckForUpdateDelay = 60; /* 60 seconds */
                _AutoUpdate.EnableTriggeredStates = true;

                if (_AutoUpdate.Settings != null)
                {
                    _AutoUpdate.Settings.ManifestDownloadsDirectory = Path.Combine(ApplicationData.EnvironmentFolder, "AutoUpdate", "ManifestDownloads");
                    _AutoUpdate.Settings.DependencyExtractionDirectory = Path.Combine(ApplicationData.EnvironmentFolder, "AutoUpdate", "AUDependencies");
                    _AutoUpdate.Settings.InstallerDownloadsDirectory = Path.Combine(ApplicationData.EnvironmentFolder, "AutoUpdate", "InstallerDownloads");
                }

                _AutoUpdate.RegisterForUpdates("UpdateRegistration", _CdnUrl, "RalveZa.UpdatePluginManifest.dll", sslCertVerifier, manifestDllVerifier, peAuthenticodeVerifier, null, null);
                return true;
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(RegisterForUpdates)}: Failed to register for version Update.", ex);
                return false;
            }
        }

        // This method is used to check for available upgrades.
        // This will check whether a new version is available for DO.
        internal bool StartPollRequest(bool shouldDownloadAndInstalled = false)
        {
            try
            {
                ShouldDownloadAndInstalled = shouldDownloadAndInstalled;
                _AutoUpdate.RaiseTrigger(StateTrigger.Poll);
                return true;
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(StartPollRequest)}: Failed to Check For Update.", ex);
                return false;
            }
        }

        /// <summary>
        /// This will start and trigger the DCF framework to download and install new version.
        /// </summary>
        internal bool StartDownloadAndInstallRequest()
        {
            try
            {
                DcfUpdaterToastEventHandler?.Invoke(UpdateToastEvents.InProgress);
                Settings.UpdateInProgress.Value = true;
                _AutoUpdate.RaiseTrigger(StateTrigger.DownloadAndInstallRequested);
                return true;
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(StartDownloadAndInstallRequest)}: Failed to download and install the new version.", ex);
                return false;
            }
        }
    }
}
