using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.AutoUpdate.Common;
using Torritix.Client.Framework.AutoUpdate.Interfaces;
using Torritix.Client.Framework.Common;

namespace Torritix.Client.Framework.UpdateManager.Plugin
{
    /// <summary>
    /// Class to perform Client Updater operations.
    /// </summary>
    public class ClientUpdater
    {
        #region Properties

        /// <summary>
        /// ClientUpgradeHelper object to compute possible operartions which need to be performed.
        /// </summary>
        private readonly ClientUpdaterHelper _ClientUpdaterHelper;

        /// <summary>
        /// Architecture of the current OS.
        /// </summary>
        private readonly Architecture _OsArchitecture;

        /// <summary>
        /// Service name of the agent.
        /// </summary>
        private string ServiceName { get; }

        /// <summary>
        /// Name of the product whose install status has to be retrieved from the product registry.
        /// This is also used for the Show UI call.
        /// </summary>
        private string UpgradingProductName => ServiceName?.Replace("UpdateManagerService", "");

        /// <summary>
        /// Dictionary containing list of ReturnCodes for each InstallationInfo containing a msi installer.
        /// </summary>
        public Dictionary<ExecutionInfo, MsiReturnCodes> ReturnCodes { get; }

        #endregion

        /// <summary>
        /// Creates instance of client updater class.
        /// </summary>
        /// <param name="agent">The Agent object which is responsible for executing the method.</param>
        public ClientUpdater(IAgent agent)
        {
            this.ServiceName = agent.ServiceName;
            _OsArchitecture = HelperMethods.GetOsArchitecture();
            ReturnCodes = new Dictionary<ExecutionInfo, MsiReturnCodes>();
            _ClientUpdaterHelper = new ClientUpdaterHelper(agent, _OsArchitecture);
            // Publishes the product name to a static on UpdateManagerHelper, which the registry
            // status reads and writes below use. For example, a service name of
            // "AgentUpdateManagerService" yields "Agent".
            UpdateManagerHelper.UpgradingProductName = UpgradingProductName;
        }

        /// <summary>
        /// The Constructor used for initializing the client updater for DI
        /// </summary>
        /// <param name="agent">Agent</param>
        /// <param name="clientUpdaterHelper">Client Updater Helper</param>
        public ClientUpdater(IAgent agent, ClientUpdaterHelper clientUpdaterHelper)
        {
            this.ServiceName = agent.ServiceName;
            ReturnCodes = new Dictionary<ExecutionInfo, MsiReturnCodes>();
            this._ClientUpdaterHelper = clientUpdaterHelper;
        }

        /// <summary>
        /// Entry point to start a new task for Client Updater operations.
        /// </summary>
        internal void StartClientUpdater()
        {
            // Runs the install sequence on a thread-pool task so the caller does not wait for the
            // installers. The task is not kept.
            Task.Factory.StartNew(this.BeginInstallSequence);
        }

        /// <summary>
        /// Contains the step by step process to go through the installation sequence.
        /// </summary>
        private void BeginInstallSequence()
        {
            Log.Trace("Agent Name: " + UpgradingProductName + " " + ServiceName);

            // If the installation is incomplete and a reboot hasn't been triggered, we are resetting the status to NoRebootRequired.
            InstallStatus installStatus = RegistryUtility.GetInstallStatusRegKey(UpdateManagerHelper.UpgradingProductName, _OsArchitecture);
            // Only Incomplete is rewritten. Any other status, including one that asks for a
            // reboot, is left as found in the registry.
            ResetInstallStatus(installStatus, $"InstallStatus in the registry on start is {installStatus}",
                "UpdateManagerService restart caused InstallStatus reset to NoRebootRequired.");

            Log.Debug("BootstrapperService: Inside Begin Install Sequence");
            // InstallSequenceHelper catches every exception, so TriggerRestart below runs even
            // after a failed round. It then sees only the return codes recorded before the
            // failure.
            InstallSequenceHelper();

            Log.Debug("BootstrapperService: Exiting Begin Install Sequence");
            // ReturnCodes is filled only by FinalizeInstallation. When nothing was installed it is
            // empty and no restart is requested.
            _ClientUpdaterHelper.TriggerRestart(ReturnCodes, UpgradingProductName);
        }

        /// <summary>
        /// Runs an update round once.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        private void InstallSequenceHelper()
        {
            Log.Debug("BootstrapperService: Inside InstallSequenceHelper");
            try
            {
                var execQueue = _ClientUpdaterHelper.OrganizeInstallCandidates(UpgradingProductName);
                // A null or empty queue means nothing was stored for this product.
                // FinalizeInstallation is then skipped, and with it the deletion of the processed
                // registry values.
                if (execQueue != null && execQueue.Any())
                {
                    _ClientUpdaterHelper.FinalizeInstallation(execQueue , this.ReturnCodes);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }

            Log.Debug("BootstrapperService: Exiting InstallSequenceHelper");
        }

        /// <summary>
        /// Resets the Install status to NoReboot, called when plugin is unloaded
        /// </summary>
        public void ResetInstallStatus()
        {
            // If the installation is incomplete and the plugin is being unloaded, we are resetting the status to NoRebootRequired.
            ResetInstallStatus(_ClientUpdaterHelper.InstallationStatus, $"ClientUpdateHelper InstallStatus before shutdown is {_ClientUpdaterHelper.InstallationStatus}", 
                "InstallStatus is reset to NoRebootRequired because of System restart.");
        }

        /// <summary>
        /// Resets Install status to NoRebootRequired, prints fixed statements in logs.
        /// </summary>
        /// <param name="installStatus">Current Install Status</param>
        /// <param name="logStartMessage">The starting log line</param>
        /// <param name="logEndMessage">The log line printed, if InstallStatus is reset</param>
        private void ResetInstallStatus(InstallStatus installStatus, string logStartMessage, string logEndMessage)
        {
            Log.Info(logStartMessage);
            // The start message is always logged. The registry is written only when the status is
            // Incomplete.
            if (installStatus != InstallStatus.Incomplete)
            {
                return;
            }

            RegistryUtility.SetInstallStatusRegKey(InstallStatus.NoRebootRequired, UpdateManagerHelper.UpgradingProductName, _OsArchitecture);
            Log.Info(logEndMessage);
        }
    }
}
