using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.AutoUpdate.Common;
using Torritix.Client.Framework.AutoUpdate.Interfaces;
using Torritix.Client.Framework.Common;

namespace Torritix.Client.Framework.UpdateManager.Plugin
{
    /// <summary>
    /// Client updater helper class contains all the helper methods to be used while computing properties for update.
    /// </summary>
    public class ClientUpdaterHelper
    {
        #region Properties

        /// <summary>
        /// Factory used to obtain the installer for an execution item.
        /// </summary>
        internal IInstallationFactory InstallationFactory;

        /// <summary>
        /// Architecture of the product.
        /// </summary>
        private Architecture Architecture { get; }

        /// <summary>
        /// Instance for agent class implementing the interface.
        /// </summary>
        private IAgent Agent { get; set; }

        /// <summary>
        /// Install status of the last processed installation.
        /// </summary>
        public InstallStatus InstallationStatus;

        /// <summary>
        /// List of registry keys which are already processed by the utility.
        /// </summary>
        private List<string> ProcessedRegistryKeys { get; } = new List<string>();

        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="agent">The agent for which client updater is assigned.</param>
        /// <param name="arch">Architecture of the underlying system.</param>
        public ClientUpdaterHelper(IAgent agent, Architecture arch)
        {
            this.Architecture = arch;
            this.Agent = agent;
            this.InstallationFactory = new InstallationFactory();
        }

        /// <summary>
        /// Constructor with dependency injection.
        /// </summary>
        /// <param name="agent">agent</param>
        /// <param name="arch">arch</param>
        /// <param name="installationFactory">installationFactory</param>
        public ClientUpdaterHelper(IAgent agent, Architecture arch, IInstallationFactory installationFactory)
        {
            this.Architecture = arch;
            this.InstallationFactory = installationFactory;
            this.Agent = agent;
        }

        /// <summary>
        /// Organizes the collections of install candidates from registry and returns an aggregate queue of candidates.
        /// </summary>
        /// <param name="regValueName">Registry Value Name.</param>
        /// <returns>Queue of the install candidates.</returns>
        public Queue<ExecutionInfo> OrganizeInstallCandidates(string regValueName)
        {
            Log.Debug("ClientUpdaterHelper: Inside OrganizeInstallCandidates.");
            Queue<ExecutionInfo> execQueue = new Queue<ExecutionInfo>();
            try
            {
                Log.Trace($"Processing the reg key {regValueName} as next item.");

                // The queue and its seed are two values under the same key. The seed's name is the
                // product name plus "Seed", for example "Agent" and "AgentSeed".
                byte[] storeBytes = RegistryUtility.GetBinaryValueFromRegistry("Software\\Torritix\\AutoUpdatePlugin\\Bootstrapper", regValueName, Architecture);
                byte[] seedBytes = RegistryUtility.GetBinaryValueFromRegistry("Software\\Torritix\\AutoUpdatePlugin\\Bootstrapper", regValueName + "Seed", Architecture);

                // The queue is DPAPI-protected at machine scope, with the SHA-256 of the seed as
                // entropy. If the seed value is missing, hashing null throws and the catch below
                // returns an empty queue.
                if (storeBytes != null)
                {
                    // if store is available then seed is also present in the registry
                    execQueue = ExtensionUtils.FromByteArray<Queue<ExecutionInfo>>(ProtectedData.Unprotect(storeBytes, GenerateHashBytes(seedBytes), DataProtectionScope.LocalMachine));
                    Log.Trace("Decrypted installable items added to execution queue.");
                }

                Log.Trace($"Adding the reg key {regValueName} to the set of processed reg keys.");
                // Both names are recorded even when no queue value existed, so
                // FinalizeInstallation tries to delete them anyway. Repeated calls add the names
                // again.
                this.ProcessedRegistryKeys.Add(regValueName);
                this.ProcessedRegistryKeys.Add(regValueName + "Seed");
            }
            catch (Exception exc)
            {
                // On a decryption or deserialization failure, execQueue is still the empty queue
                // created above, and the names are not marked processed.
                Log.Error("Exception occurred while processing queue for registry value " + regValueName);
                Log.Info(exc.ToString());
            }

            Log.Debug("ClientUpdaterHelper: Exiting OrganizeInstallCandidates.");
            return execQueue;
        }

        /// <summary>
        /// Triggers installation of all the elements within the install queue.
        /// </summary>
        /// <param name="execQueue">The queue containing the install candidates.</param>
        /// <param name="returnCodes">Dictionary of return codes of the operations performed, mapped from the installer path.</param>
        public void FinalizeInstallation(Queue<ExecutionInfo> execQueue, Dictionary<ExecutionInfo, MsiReturnCodes> returnCodes)
        {
            Log.Debug("ClientUpdaterHelper: Entering Finalize Installation.");
            Log.Info($"Execution queue count: {execQueue.Count}");
            try
            {
                // Items are dequeued, so the caller's queue is emptied as it is processed. The
                // final count logged below is 0 unless the outer catch ends the loop.
                while (execQueue.Count > 0)
                {
                    ExecutionInfo item = execQueue.Dequeue();
                    // Stays -1 when msiexec is busy or an exception is thrown. The finally block
                    // then records the status derived from -1.
                    int ret = -1;
                    try
                    {
                        Log.Trace("Items in queue to be processed");
                        // Waits up to 60000 ms (60 seconds) for msiexec to be free. If it is still
                        // busy, the item is dropped and not requeued.
                        if (HelperMethods.IsMsiExecFree(60000))
                        {
                            // GetInstaller returns null for extensions other than ".msi" and
                            // ".exe". The installer calls below then throw, and the general catch
                            // handles it.
                            IApplicationInstaller installer = InstallationFactory.GetInstaller(item);
                            Log.Trace("Valid Installer Obtained " + Path.GetExtension(item.FilePath));

                            // CompareCheckSums rethrows when the file cannot be read. The general
                            // catch then handles it, and the file deletion below is skipped.
                            if (CompareCheckSums(item))
                            {
                                // A code is recorded only when the installer reports success. The
                                // value is cast to MsiReturnCodes for every installer type.
                                if (installer.InstallApplication())
                                {
                                    MsiReturnCodes msiReturnCode = (MsiReturnCodes)installer.ReturnCode;
                                    returnCodes.Add(key: item, value: msiReturnCode);
                                }
                            }
                            else
                            {
                                Log.Error("The checksum validation failed for installer:" + item.FilePath);
                            }

                            // The file is deleted whether or not the checksum matched or the
                            // install succeeded, so each item is attempted once.
                            if (File.Exists(item.FilePath))
                            {
                                RetryFileDeleteHelper.FileDelete(item.FilePath);
                            }

                            // After a checksum mismatch the installer never ran. An
                            // MsiPackageInstaller then still reports its initial -1.
                            ret = installer.ReturnCode;
                        }
                        else
                        {
                            Log.Info("Unable to obtain mutex for the msi exec. Installation did not go through.");
                        }
                    }
                    catch (UnknownPackageTypeException ex)
                    {
                        Log.Error("The given package type is not supported.");
                        Log.Info(ex.ToString());
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Exception occurred while attempting to install: " + (item.FilePath ?? "File does not exist"));
                        Log.Info(ex.ToString());
                    }
                    finally
                    {
                        // Runs for every item, so the registry ends up holding the status of the
                        // last item processed, not the worst one.
                        WriteInstallStatusToRegistry(ret);
                    }
                }

                // Runs once, after every item has been attempted. Each deletion catches its own
                // errors, so one failure does not stop the rest.
                ProcessedRegistryKeys.ForEach(DeleteUsedRegistryKey);
            }
            catch (Exception ex)
            {
                Log.Error("An error occured while processing the execution queue");
                Log.Debug(ex.ToString());
            }

            Log.Trace($"Final execution queue count: {execQueue.Count}");
            Log.Debug("ClientUpdaterHelper: Exiting Finalize Installation.");
        }

        /// <summary>
        /// Writes the Install status to registry.
        /// </summary>
        /// <param name="returnCode">Returncode of the installer.</param>
        private void WriteInstallStatusToRegistry(int returnCode)
        {
            Log.Info($"ClientUpdateHelper: installation exited with return code: {returnCode}");
            // ClientUpdater.ResetInstallStatus reads this field when the plugin is unloaded, so it
            // must always hold the latest status.
            InstallationStatus = HelperMethods.InterpretInstallerExitCode(returnCode);
            RegistryUtility.SetInstallStatusRegKey(InstallationStatus, UpdateManagerHelper.UpgradingProductName, Architecture);
            Log.Info($"ClientUpdateHelper: installation status code: {this.InstallationStatus}");
        }

        /// <summary>
        /// Triggers a restart if necessary.
        /// </summary>
        /// <param name="returnCodes">Dictionary containing the list of executables and their corresponding return codes.</param>
        /// <param name="productName">Name of the product.</param>
        public void TriggerRestart(Dictionary<ExecutionInfo, MsiReturnCodes> returnCodes, string productName)
        {
            // 3010 is the Windows Installer exit code for success with a restart required.
            bool restartRequired = returnCodes.Any(x => (int)x.Value == 3010);

            Log.Info("Inside TriggerRestart");
            if (restartRequired && returnCodes.Any())
            {
                // Only the first entry found with 3010 decides whether to reboot and supplies the
                // reboot settings. The RebootEnabled values of other entries are not consulted.
                var executableInfo = returnCodes.FirstOrDefault(item => (int)item.Value == 3010).Key;
                // When this entry has reboot disabled, no restart is requested, yet the log below
                // still reports that a restart is required.
                if (executableInfo.RebootEnabled)
                {
                    Log.Info("Reboot is Enabled");
                    Agent.RebootSettings = GetRebootSettingsFromExecutionInfo(executableInfo);
                    Agent.RequestSystemRestart(string.Format(Properties.Resources.RebootPromptMessage, productName));
                }
            }

            Log.Info(restartRequired ? "Restart required after the installation operation" : "No restart required");
        }

        /// <summary>
        ///  Gets the Reboot settings from execution info
        /// </summary>
        /// <param name="executionInfo">Execution Info</param>
        /// <returns>Reboot Settings</returns>
        public RebootSettings GetRebootSettingsFromExecutionInfo(ExecutionInfo executionInfo = null)
        {
            // With no execution info, the reboot settings keep their defaults.
            RebootSettings rebootSettings = new RebootSettings();
            if (executionInfo != null)
            {
                // The values are copied without conversion into properties whose names are in
                // seconds.
                rebootSettings.NumSecondsBetweenDelays = executionInfo.SnoozeNagFrequency;
                rebootSettings.NumSecondsBeforeShutdown = executionInfo.ForceRebootTime;
                rebootSettings.NumDelays = executionInfo.MaxSnoozes;
            }
            return rebootSettings;
        }

        /// <summary>
        /// Delete the used register key which was used to determine the payload installers to be installed.
        /// </summary>
        /// <param name="key">The key to be deleted.</param>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void DeleteUsedRegistryKey(string key)
        {
            try
            {
                // Removes only the named value under the Bootstrapper key, not the key itself.
                // Errors are logged and not rethrown.
                RegistryUtility.DeleteValueNameFromRegistryKey("Software\\Torritix\\AutoUpdatePlugin\\Bootstrapper", key, Architecture);
            }
            catch (Exception exc)
            {
                Log.Error("An error occured while deleting registry key " + key + " which was already processed.");
                Log.Error(exc.ToString());
            }
        }

        /// <summary>
        /// Compares the checksum value of the file being installed against the one mentioned in the InstallationInfo structure.
        /// </summary>
        /// <param name="item">The installationInfo structure for the given file. The file is mentioned in FilePath and the checksum value of the same.</param>
        /// <returns>True to indicate a match, false to indicate a failure.</returns>
        public bool CompareCheckSums(ExecutionInfo item)
        {
            bool checkSumStatus;
            try
            {
                CryptoServiceProviderFactory cryptoServiceProviderFactory = new CryptoServiceProviderFactory();
                using (HashAlgorithm cryptoServiceProvider = cryptoServiceProviderFactory.GetCryptoProvider(item.HashType))
                {
                    using (FileStream filestream = File.OpenRead(item.FilePath))
                    {
                        // BitConverter produces text like "AB-CD-…". With the dashes removed, a
                        // SHA-256 digest becomes 64 uppercase hex characters.
                        string computedHash = BitConverter.ToString(cryptoServiceProvider.ComputeHash(filestream)).Replace("-", string.Empty);

                        // The comparison ignores case, so a lowercase stored hash also matches.
                        checkSumStatus = String.Equals(computedHash, item.Hash, StringComparison.OrdinalIgnoreCase);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("An exception  occured while generating checksum for installer " + item.FilePath);
                Log.Trace(ex.ToString());
                // Rethrows so that an unreadable file reaches the caller as an exception rather
                // than as a checksum mismatch.
                throw;
            }

            return checkSumStatus;
        }

        /// <summary>
        /// Generate the Hash using CryptServiceProvider for the given byte array
        /// </summary>
        /// <param name="buffer">data to hash</param>
        /// <returns>hashed byte array</returns>
        private static byte[] GenerateHashBytes(byte[] buffer)
        {
            // The seed's SHA-256 gives the 32-byte entropy passed to ProtectedData.Unprotect. A
            // null buffer makes ComputeHash throw.
            using (var cryptoServiceProvider = new CryptoServiceProviderFactory().GetCryptoProvider(HashType.Sha256))
            {
                return cryptoServiceProvider.ComputeHash(buffer);
            }
        }
    }
}
