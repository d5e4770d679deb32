/*
 * Starts the update manager as a Windows service. It takes the service name and a registry prefix
 * from the first argument, builds an agent configuration, and hands it to the service runtime.
 * Startup exceptions go to the event log.
 */
namespace Torritix.Client.Framework.UpdateManagerService
    {
        using System;
        using System.Diagnostics;
        using System.Reflection;
        using System.ServiceProcess;
        using Common;
        using Agent;

        internal static class Program
        {
            private static void Main(string[] args)
            {
                try
                {
                    var runningAssembly = Assembly.GetExecutingAssembly();
                    // A missing or null first argument becomes an empty string, so the Replace
                    // call and the name fallback below never see null.
                    var serviceArg = args != null && args.Length > 0 && args[0] != null ? args[0] : string.Empty;

                    // For the log folder, the prefix is the argument with "UpdateManagerService"
                    // removed. For example, "UpdateManagerServiceB" reads the registry value
                    // "BLoggingRootDirectory".
                    var config = new AgentConfigWindows()
                    {
                        ProductName = "UpdateManager",
                        LogRootFolder = LoggingDirectoryFinder.GetLoggingDirectory(serviceArg.Replace("UpdateManagerService", "")),
                        ProductVersion = FileVersionInfo.GetVersionInfo(runningAssembly.Location).FileVersion,
                        UserProcessMutexGuid = Guid.NewGuid(),
                        FailureRecoveryAction = Common.FailureAction.Restart,
                        ServiceName = string.IsNullOrEmpty(serviceArg) ? "UpdateManager" : serviceArg,
                        StopAgentOnShutdown = true,
                        LogFileScheme = Common.LogFile.RolloverScheme.Daily,
                        PluginWildcards = new string[]
                        {
                            "Torritix.Client.Framework.UpdateManager.Plugin.dll"
                        }
                    };

                    // Blocks until the service stops.
                    ServiceBase.Run(new ServiceBase[] { new AgentService(config) });
                }
                catch (Exception e)
                {
                    EventLog.WriteEntry("Auto Update - Update Manager Service", e.ToString());
                }
            }
        }
    }
