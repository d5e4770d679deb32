using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Torritix.Client.Framework.AutoUpdate.Common;
using Torritix.Client.Framework.UpdateManager.Plugin.Properties;

namespace Torritix.Client.Framework.UpdateManager.Plugin
{
    public class ExePackageInstaller : IApplicationInstaller
    {
        private const int _InstallationTimeout = 900000; // 15 minutes

        /// <summary>
        /// Holds true if the installed exe needs a reboot.
        /// </summary>
        private bool rebootRequired;
        #region Constrcutor

        /// <summary>
        /// Constructor used for constructing an Exe Package installer with the needed parameters.
        /// </summary>
        ///<param name="item">The parameter object of type execution info holding the absolute path of the exe file to be installed.</param>
        public ExePackageInstaller(ExecutionInfo item)
        {
            Log.Debug("Constructor Called");
            rebootRequired = false;
            this.Item = item;
            this.AbsolutePath = item.FilePath;
            this.CommandLineOptions = item.Arguments;
            this.RunSilent = true;
            this.ReturnCode = -1;
            Log.Debug("Constructor exited");
        }

        #endregion

        /// <summary>
         /// Command line parameters passed to the executable.
         /// </summary>
        public string CommandLineOptions { get; set; }

        /// <summary>
        /// Gets the ExecutionInfo for the current exe
        /// </summary>
        public ExecutionInfo Item { get; }

        /// <summary>
        /// Get the absolute path of the executable.
        /// </summary>
        public string AbsolutePath { get; }

        /// <summary>
        /// Gets the return code of the installer.
        /// </summary>
        public int ReturnCode { get; private set; }

        /// <summary>
        /// Gets or sets whether the installer needs to be run silently.
        /// </summary>
        public bool RunSilent { get; set; }

        /// <summary>
        /// Gets true if a reboot is required after installation.
        /// </summary>
        public bool RebootRequired => rebootRequired;

        #region Functionality_Related_Methods

        /// <summary>
        /// Launches the executable installer and waits for it to finish.
        /// </summary>
        /// <returns>True if the installation is successful, false otherwise.</returns>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public bool InstallApplication()
        {
            Log.Debug("ExePackageInstaller: Entering Install Application.");

            ProcessStartInfo processStartInfo = new ProcessStartInfo(this.AbsolutePath)
            {
                CreateNoWindow = true,
                WorkingDirectory = Path.GetDirectoryName(this.AbsolutePath)
                                   ?? throw new InvalidOperationException(),
                Arguments = BuildCommandLineArgumentsForUpgrade()
            };

            try
            {
                if (!IsValidCommandArgument(processStartInfo.Arguments))
                {
                    this.ReturnCode = -1;
                    Log.Error("An invalid Argument found during the Command execution at " + this.AbsolutePath);
                    throw new ArgumentException("Invalid Argument in CommandLine");
                }

                Log.Info("Arguments built ready to launch process for installer");
                var exeProcess = System.Diagnostics.Process.Start(processStartInfo);
                if (exeProcess != null)
                {
                    exeProcess.WaitForExit(_InstallationTimeout);
                    this.ReturnCode = exeProcess.ExitCode;
                }
                Log.Info($"ExePackageInstaller: installation exited with return code: {this.ReturnCode}");
            }
            catch (Exception exc)
            {
                this.ReturnCode = -1;
                Log.Error("An error occurred during application installation trying to install exe located at " + this.AbsolutePath);
                Log.Error(exc.ToString());
            }

            Log.Debug("ExePackageInstaller: Exiting Install Application.");
            return RegistryUtility.AnalyzeInstallerReturnCode(ReturnCode, ref rebootRequired);
        }

        /// <summary>
        /// Creates the command line arguments for the executable.
        /// </summary>
        /// <returns>Returns the actual command line arguments to be passed to the executable.</returns>
        private string BuildCommandLineArgumentsForUpgrade()
        {
            Log.Debug("ExePackageInstaller: Entering BuildCommandLineArgumentsForUpgrade");

            string arguments = this.CommandLineOptions;
            Log.Debug(this.AbsolutePath + " " + this.CommandLineOptions);

            Log.Debug("ExePackageInstaller: Exiting BuildCommandLineArgumentsForUpgrade");
            return arguments;
        }
        
        /// <summary>
        /// Basic Validation on the Command Line Argument For an Installer.
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns>returns bool specifying if the Command is valid or not.</returns>
        private bool IsValidCommandArgument(string cmd)
        {
            var validStatus = false;
            var match = Regex.IsMatch(cmd, "^[a-zA-Z0-9-\\s.:/\\\\=*\"]*$");

            if (match)
            {
                validStatus = true;
            }

            return validStatus;
        }

        #endregion
    }
}
