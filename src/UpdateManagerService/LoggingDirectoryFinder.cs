namespace Torritix.Client.Framework.UpdateManagerService
    {
        using System;
        using System.Diagnostics;
        using System.IO;
        using System.Linq;
        using System.ServiceProcess;
        using Microsoft.Win32;

        /// <summary>
        /// A finder for retrieving the logging directory for the Bootstrapper service
        /// </summary>
        internal class LoggingDirectoryFinder
        {
            /// <summary>
            /// Gets the BootstrapperLoggingDirectory from registry, and returns its value to the caller
            /// </summary>
            /// <param name="regRoot">Registry value name prefix</param>
            /// <returns>Logging Directory</returns>
            public static string GetLoggingDirectory(string regRoot)
            {
                try
                {
                    // Choose the 64-bit view on a 64-bit OS so a 32-bit process reads the native
                    // HKLM key rather than the redirected 32-bit one.
                    var keyView = System.Environment.Is64BitOperatingSystem
                                ? RegistryView.Registry64
                                : RegistryView.Registry32;

                    using (RegistryKey rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, keyView))
                    {
                        // CreateSubKey opens the key or creates it if absent; this needs write
                        // access to HKLM, and a failure lands in the catch below.
                        using (var bakey = rootKey.CreateSubKey("Software\\Torritix\\AutoUpdatePlugin\\Bootstrapper", RegistryKeyPermissionCheck.ReadWriteSubTree))
                        {
                            if (bakey != null)
                            {
                                // The value name is the prefix plus "LoggingRootDirectory". A
                                // missing value gives an empty string, and a non-string value
                                // throws in the cast.
                                return (string)bakey.GetValue(regRoot + "LoggingRootDirectory", String.Empty);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    EventLog.WriteEntry("Auto Update - Update Manager Service", e.ToString());
                }
                // Any failure or a null key ends here, so callers always get a string, never null.
                return String.Empty;
            }
        }
    }
