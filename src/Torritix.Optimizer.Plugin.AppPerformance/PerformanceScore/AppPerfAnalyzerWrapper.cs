/*
 * Runs an external analyzer executable as the logged-on user to score a simulated workload, then
 * parses its text output into named integer scores. RunDummyWorkload validates the config path and
 * builds a command line that names a random temp result file. It then calls
 * ExecuteAppPerfAnalyzer, which checks the executable's signature before launching it. The result
 * file is read back, parsed into the caller's dictionary, and deleted in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Authentication;
using Torritix.Enterprise.Client.Framework;
using LorveVan;
using RalveZa.Plugin.AppPerformance.Utility;
using Logger = Torritix.Obviria.Logger.LogManager;

namespace RalveZa.Plugin.AppPerformance.PerformanceScore
{
    internal sealed class AppPerfAnalyzerWrapper : IAppPerfAnalyzerWrapper
    {
        private static readonly Torritix.Obviria.Logger.ILog _Logger = Torritix.Obviria.Logger.LogManager.GetLogger(typeof(AppPerfAnalyzerWrapper));
        private static readonly IPathValidator _PathValidator = new PathValidator();

        private const string APP_PERF_ANALYZER_EXECUTABLE_NAME = "AppPerfAnalyzer.exe";

        private readonly String _AppPerfAnalyzerExecPath = Path.Combine(
            Utility.ApplicationData.PluginDependencyFolder, "PerformanceScore", APP_PERF_ANALYZER_EXECUTABLE_NAME);

        private static readonly Action<string> _ValidateTorritixSigned = ValidateTorritixSigned;

        /// <summary>
        /// The check relies on the UnmanagedDllReference constructor throwing
        /// AuthenticationException; the reference is disposed at once. That exception is logged as
        /// fatal and rethrown, so the process is not launched and RunDummyWorkload's catch returns
        /// false.
        /// </summary>
        private static void ValidateTorritixSigned(string path)
        {
            try
            {
                using (new UnmanagedDllReference(path))
                {
                }
            }
            catch (AuthenticationException x)
            {
                _Logger.Fatal($"{nameof(AppPerfAnalyzerWrapper)}: No valid signature found on {path}", x);
                throw;
            }
        }

        private void ExecuteAppPerfAnalyzer(String cmdParam)
        {
            _ValidateTorritixSigned(_AppPerfAnalyzerExecPath);
            LogonUser.LaunchProcess(_AppPerfAnalyzerExecPath, cmdParam, true);
        }

        public bool RunDummyWorkload(string configFile, bool isHighPriority, Dictionary<String, int> scores)
        {
            if (!LogonUser.HasActiveUserConsole())
            {
                _Logger.Warn($"{nameof(RunDummyWorkload)}: No active logon user");
                return false;
            }
            String randomTempPath = "";
            string outFile = "";
            // priorityStr example :
            //  high
            //  normal
            String priorityStr = isHighPriority ? "high" : "normal";
            try
            {
                // The caller's dictionary is emptied first, so it never carries scores from an
                // earlier call; a parse failure can still leave the entries added before it.
                scores.Clear();
                string filePath;
                if (!_PathValidator.ValidateExistedFilePath(configFile, out filePath, true))
                {
                    _Logger.Error($"{nameof(RunDummyWorkload)}: Failed to read configuration file {configFile}");
                    return false;
                }

                randomTempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                outFile = randomTempPath + ".result";

                //build cmd param
                //-runDummyWorkload "outputfilepath" "priority" "configFile"
                string logCmdParam = @"-runDummyWorkload """ + outFile + @""" " + priorityStr + @" """ + filePath + @""" ";

                // For a result file T.result, high priority and a config C, the arguments are
                // -runDummyWorkload "T.result" high "C" followed by a space; the validated
                // filePath is passed, not configFile.
                ExecuteAppPerfAnalyzer(logCmdParam);

                string output = File.ReadAllText(outFile);

                if (string.IsNullOrEmpty(output))
                {
                    _Logger.Error(
                        $"{nameof(RunDummyWorkload)}: Failed to run AppPerfAnalyzer with parameters {logCmdParam}");
                    return false;
                }

                //clean the format
                //WorkloadScores=[CPU:100;Storage:200]
                output = output.Replace("WorkloadScores=[", "").Replace("]", "");

                // After stripping, WorkloadScores=[CPU:100;Storage:200] becomes
                // CPU:100;Storage:200, which yields CPU=100 and Storage=200. Pieces without
                // exactly one colon are skipped. A non-numeric value or a repeated name throws,
                // and the catch returns false.
                String[] indiScore = output.Split(';');

                foreach (string s in indiScore)
                {
                    String[] item = s.Split(':');
                    if (item.Length == 2)
                    {
                        _Logger.Debug($"{nameof(RunDummyWorkload)}: Add {item[0]} score {item[1]} to output");
                        scores.Add(item[0], Convert.ToInt32(item[1]));
                    }
                }

                // Output with no parsable pair is only logged; the method still returns true with
                // an empty dictionary.
                if (scores.Count == 0)
                {
                    _Logger.Error($"{nameof(RunDummyWorkload)}: Score Data ({output})");
                }
            }
            catch (Exception e)
            {
                _Logger.Error($"{nameof(RunDummyWorkload)}: Failed to RunDummyWorkload", e);
                return false;
            }
            finally
            {
                // If the method returned before naming the file, outFile is still empty and
                // File.Exists is false for it, so nothing is deleted; the delete goes through
                // LogonUser.Execute.
                LogonUser.Execute(() =>
                {
                    if (File.Exists(outFile))
                    {
                        File.Delete(outFile);
                    }
                }, "");
            }
            return true;
        }
    }
}
