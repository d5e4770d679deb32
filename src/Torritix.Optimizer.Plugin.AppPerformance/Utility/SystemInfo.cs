/*
 * Queries Windows Management Instrumentation for the running processes, the machine model and the
 * system SKU. GetRunningProcessNames matches WMI process records to Process objects by ID.
 * GetSystemModel and GetSystemSKU read only the first object their query returns, and they fall
 * back to Unknown or an empty string when the query throws.
 */
using System.Management;
using System;
using Torritix.Obviria.Logger;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using LorveVan;
using System.IO;

namespace RalveZa.Plugin.AppPerformance.Utility
{
    internal sealed class SystemInfo
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(SystemInfo));

        /// <summary>
        /// Get all process names running in the system.
        /// </summary>
        /// <returns>All process names running</returns>
        public static List<string> GetRunningProcessNames()
        {
            using (var pid_processpath = new ManagementObjectSearcher("SELECT ProcessId, ExecutablePath FROM Win32_Process"))
            {
                using (ManagementObjectCollection collection = pid_processpath.Get())
                {
                    // The join keeps only processes that appear in both snapshots, so a process
                    // that exits between the two calls is dropped. ProcessId arrives boxed as a
                    // uint and must be unboxed as uint before the int cast. Entries without an
                    // executable path are skipped, and only file names are returned, duplicates
                    // included, so three processes of one program give three identical names.
                    // Unlike the other two methods, errors here are not caught.
                    return Process.GetProcesses().Join(
                            collection.Cast<ManagementObject>(),
                            p => p.Id,
                            mo => (int)(uint)mo["ProcessId"],
                            (p, mo) => new { process = p, mo = mo })
                        .Where(a => a.mo["ExecutablePath"] != null)
                        .Select(a => Path.GetFileName((string)a.mo["ExecutablePath"]))
                        .ToList();
                }
            }
        }

        /// <summary>
        /// Get Torritix OEM System Model.
        /// </summary>
        /// <returns></returns>
        public static SystemModel GetSystemModel()
        {
            SystemModel systemModel = SystemModel.Unknown;

            try
            {
                using (ManagementObjectSearcher systemSearcher = new ManagementObjectSearcher("Select * from Win32_ComputerSystem"))
                {
                    using (ManagementObjectCollection collection = systemSearcher.Get())
                    {
                        // The model is uppercased, and the first SystemModel name in declaration
                        // order whose uppercase form occurs anywhere in it is chosen, so ABC
                        // QUATRO X matches QUATRO. If nothing matches, the loop ends with
                        // systemModel still Unknown.
                        foreach (ManagementObject managementObject in collection.Cast<ManagementObject>())
                        {
                            managementObject.Get();

                            // get model name
                            string model = managementObject["Model"]?.ToString().ToUpper();

                            // compare with existing model names
                            string matched = Enum.GetNames(typeof(SystemModel)).FirstOrDefault(s => model?.Contains(s.ToUpper()) ?? false);
                            if (matched == null)
                            {
                                break;
                            }

                            Enum.TryParse(matched, true, out systemModel);
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _Logger.Error("GetSystemModel: Failed to get System model.", e);
                systemModel = SystemModel.Unknown;
            }

            return systemModel;
        }

        /// <summary>
        /// Get System SKU.
        /// </summary>
        /// <returns></returns>
        public static string GetSystemSKU()
        {
            string systemSKU = string.Empty;

            try
            {
                using (ManagementObjectSearcher systemSearcher = new ManagementObjectSearcher(@"ROOT\WMI", "Select * from MS_SystemInformation"))
                {
                    using (ManagementObjectCollection collection = systemSearcher.Get())
                    {
                        foreach (ManagementObject managementObject in collection.Cast<ManagementObject>())
                        {
                            managementObject.Get();

                            // A missing SystemSKU property yields null rather than the empty
                            // default.
                            systemSKU = managementObject["SystemSKU"]?.ToString().ToUpper();
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _Logger.Error("GetSystemModel: Failed to get System SKU.", e);
            }

            return systemSKU;
        }
    }
}
