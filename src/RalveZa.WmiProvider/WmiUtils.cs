/*
 * Finds the running RalveZa service and lets this provider load assemblies from its directory.
 * RalveZaServiceIsRunning checks for a process by name. SetLoadReferenceLibraryHandler hooks
 * AppDomain.AssemblyResolve, so an assembly the runtime cannot find is looked up as <name>.dll
 * beside the service executable. That executable's path comes from a Win32_Process WMI query.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;

namespace RalveZa.WmiProvider
{
    static class WmiUtils
    {
        private static readonly String RALVEZA_SERVICE_NAME = "RalveZa";

        /// <summary>
        /// Returns the ExecutablePath of the first matching process. It returns null when nothing
        /// matches, when that property is null, or when the query throws.
        /// </summary>
        static String GetRalveZaServiceImagePath()
        {
            try
            {
                String executableName = RALVEZA_SERVICE_NAME + ".exe";
                String wmiQuery = "SELECT ExecutablePath FROM Win32_Process WHERE Name=\"" + executableName + "\"";
                String wmiPath = @"\\.\root\cimv2";

                using (var searcher = new ManagementObjectSearcher(
                    wmiPath,
                    wmiQuery))
                {
                    using (var results = searcher.Get())
                    {
                        foreach (var result in results)
                        {
                            WmiDebug.Info("ExecutablePath = " +  result["ExecutablePath"]?.ToString());
                            return (String)result["ExecutablePath"];
                        }
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                WmiDebug.Info("GetRalveZaServiceImagePath: Exception " + e.Message);
                return null;
            }
        }

        public static Boolean RalveZaServiceIsRunning()
        {
            // GetProcessesByName takes the name without ".exe", unlike the WMI query, which
            // matches "RalveZa.exe".
            if (Process.GetProcessesByName(RALVEZA_SERVICE_NAME).Length == 0)
            { 
                return false;
            }

            return true;
        }

        /// <summary>
        /// Example: a request for "RalveZa.Client, Version=..." becomes RalveZa.Client.dll in the
        /// directory of the service's image path. Null is returned when the service path is unknown
        /// or the file is missing, which lets the runtime report the load failure. Each call runs
        /// the WMI query again.
        /// </summary>
        static Assembly OurLoadReferenceLibraryHandler(Object sender, ResolveEventArgs args)
        {
            WmiDebug.Info("OurLoadReferenceLibraryHandler: enter");
            String assemblyName = args.Name.Split(',')[0];
            WmiDebug.Info("OurLoadReferenceLibraryHandler: assemblyName " + assemblyName);
            String assemblyFileName = assemblyName + ".dll";
            WmiDebug.Info("OurLoadReferenceLibraryHandler: assemblyFileName " + assemblyFileName);
            String assemblyDllDirectory;

            try
            {
                String processImagePath = GetRalveZaServiceImagePath();
                if (processImagePath == null)
                {
                    WmiDebug.Info("OurLoadReferenceLibraryHandler: " + RALVEZA_SERVICE_NAME + " service is not running");
                    return null;
                }

                WmiDebug.Info("OurLoadReferenceLibraryHandler: image path: " + processImagePath);
                assemblyDllDirectory = Path.GetDirectoryName(processImagePath);
            }
            catch (Exception e)
            {
                WmiDebug.Error("OurLoadReferenceLibraryHandler: Exception " + e.Message);
                return null;
            }

            WmiDebug.Info("OurLoadReferenceLibraryHandler: DO install dir is " + assemblyDllDirectory);
            String assemblyPath = Path.Combine(assemblyDllDirectory, assemblyFileName);
            WmiDebug.Info("OurLoadReferenceLibraryHandler: new assemblyPath " + assemblyPath);

            if (File.Exists(assemblyPath))
            {
                return Assembly.LoadFrom(assemblyPath);
            }
            else
            {
                WmiDebug.Error("OurLoadReferenceLibraryHandler: " + assemblyPath + " does not exist !");
            }

            return null;
        }

        /// <summary>
        /// Attaches OurLoadReferenceLibraryHandler to the current AppDomain. A failure is logged
        /// here and not rethrown.
        /// </summary>
        public static void SetLoadReferenceLibraryHandler()
        {
            try
            {
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OurLoadReferenceLibraryHandler);
            }
            catch (Exception e)
            {
                WmiDebug.Error("SetLoadReferenceLibraryHandler: Exception " + e.Message);
            }
        }
    }
}
