using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Torritix.Client.Framework.AutoUpdate.Common;
using Torritix.Client.Framework.UpdateManager.Plugin.Properties;

namespace Torritix.Client.Framework.UpdateManager.Plugin
{
    /// <summary>
    /// Wrapper class for msi files. Used to launch the installation of a msi installer
    /// and determine the return codes of the execution of the msi.
    /// </summary>
    public class MsiPackageInstaller : IApplicationInstaller
    {
        /// <summary>
        /// 900000 ms is 15 minutes.
        /// </summary>
        private const int _InstallationTimeout = 900000; // 15 minutes

        /// <summary>
        /// Holds true if any of the msi file installed needs a reboot.
        /// </summary>
        private bool _rebootRequired;
        
        /// <summary>
        /// Complete and absolute path of the msiexec.exe file on the target system.
        /// </summary>
        private readonly string _MsiExecLocation;
        
        /// <summary>
        /// Get the absolute path of the msi file.
        /// </summary>
        public string AbsolutePath { get; }

        /// <summary>
        /// MSI specific commandline parameters should be passed in this variable. Any additional command line options that needs to be added could be appended to this string variable. 
        /// </summary>
        public string CommandLineOptions { get; set; }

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
        public bool RebootRequired => _rebootRequired;

        /// <summary>
        /// Constructor used for constructing a Msi Package installer with the needed parameters.
        /// </summary>
        /// <param name="installer">The parameter object of type execution info holding the absolute path of the msi file to be installed.</param>
        public MsiPackageInstaller(ExecutionInfo installer)
        {
            this.CommandLineOptions = installer.Arguments;
            this.AbsolutePath = installer.FilePath;
            RunSilent = true;
            // -1 marks an install that has not run. It stays -1 if InstallApplication is never
            // called or fails before msiexec starts.
            ReturnCode = -1;
            // msiexec is taken from the system directory rather than found through PATH.
            _MsiExecLocation = Path.Combine(Environment.SystemDirectory, "msiexec.exe");
        }

        /// <summary>
        /// Launches msiexec for the msi file and waits for it to finish.
        /// </summary>
        /// <returns>True if the installation is successful, false otherwise.</returns>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public bool InstallApplication()
        {
            try
            {
                if (!File.Exists(_MsiExecLocation))
                {
                    throw new FileNotFoundException("Could not find msi exec on the machine, can not launch installer.");
                }

                Log.Debug("MsiPackageInstaller: Entering Install Application.");

                string arguments = BuildCommandLineArgumentsForUpgrade();
                // The whole command line must pass the character whitelist, including the quoted
                // path. A path containing "_", parentheses or an apostrophe is rejected.
                if (!IsValidCommandArgument(arguments))
                {
                    this.ReturnCode = -1;
                    Log.Error("An invalid Argument found during the Command execution at " + this.AbsolutePath);
                    throw new ArgumentException("Invalid Argument in CommandLine");
                }


                // The arguments are rebuilt here, which gives the same string as the one validated
                // above and logs the command a second time.
                ProcessStartInfo processStartInfo = new ProcessStartInfo(_MsiExecLocation)
                {
                    CreateNoWindow = true,
                    WorkingDirectory = Path.GetDirectoryName(this.AbsolutePath) 
                                       ?? throw new InvalidOperationException(),
                    Arguments = BuildCommandLineArgumentsForUpgrade()
                };

                Log.Info("Arguments built ready to launch process for installer");
                using (Process msiProcess = Process.Start(processStartInfo))
                {
                    // If Process.Start returns null, ReturnCode keeps its earlier value, which is
                    // -1 for a fresh instance.
                    if (msiProcess != null)
                    {
                        // If msiexec is still running after the timeout, WaitForExit returns
                        // false. Reading ExitCode then throws, and the catch sets -1. The process
                        // is not stopped.
                        msiProcess.WaitForExit(_InstallationTimeout);
                        this.ReturnCode = msiProcess.ExitCode;
                    }
                    Log.Info($"MsiPackageInstaller: installation exited with return code: {this.ReturnCode}");
                }
            }
            catch (Exception exc)
            {
                this.ReturnCode = -1;
                Log.Error("An error occurred during application installation trying to install msi located at " + this.AbsolutePath);
                Log.Error(exc.ToString());
            }

            Log.Debug("MsiPackageInstaller: Exiting Install Application.");
            // Both the success result and the reboot flag come from the return code, including the
            // -1 set on the failure path.
            return RegistryUtility.AnalyzeInstallerReturnCode(ReturnCode, ref _rebootRequired);
        }
        
        /// <summary>
        /// Creates the msiexec arguments for installing the msi file.
        /// </summary>
        /// <returns>Returns the actual command line arguments to be passed for msi installation.</returns>
        private string BuildCommandLineArgumentsForUpgrade()
        {
            Log.Debug("MsiPackageInstaller: Entering BuildCommandLineArgumentsForUpgrade");

            // The path is quoted so spaces are allowed, and the options are appended as given. For
            // example, "C:\Pkg\a.msi" with "/qn" gives /i "C:\Pkg\a.msi" /qn. Null options add
            // nothing.
            string arguments = "/i \"" + this.AbsolutePath + "\" " + this.CommandLineOptions;
            Log.Info("Command to be run: msiexec.exe " + arguments);
            
            Log.Debug("MsiPackageInstaller: Exiting BuildCommandLineArgumentsForUpgrade");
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
            // Allowed characters are ASCII letters, digits, whitespace and - . : / \ = * and ". An
            // empty string fails because at least one character is required.
            var match = Regex.IsMatch(cmd, "^[a-zA-Z0-9-\\s.:/\\\\=*\"]+$");

            if (match)
            {
                validStatus = true;
            }

            return validStatus;
        }
    }
}
