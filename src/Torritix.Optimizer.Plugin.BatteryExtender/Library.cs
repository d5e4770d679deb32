/*
 * Wraps two native cluster-ID routines exported by a DLL under Plugins\Bootstrap. The static
 * constructor runs before the first call and creates, then disposes, an UnmanagedDllReference for
 * that path. An AuthenticationException is logged as fatal and rethrown, which makes the type fail
 * to initialize. The controller picks calculateClusterId or calculateClusterIdV2 by version and
 * casts the integer result to Persona.
 */
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Windows;

namespace RalveZa.Plugin.BatteryExtender
{
    /// <summary>
    /// Library wrapper for using libGetClusterId.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Library : ILibrary
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(BatteryExtenderController));
        private const string BATTERY_EXTENDER_DLL_PATH = "Plugins\\Bootstrap\\BatteryExtenderPlugin.GetClusterId.dll";

        /// <summary>
        /// Constructor
        /// </summary>
        static Library()
        {
            try
            {
                // The reference is disposed at once; only its construction, and any exception from
                // it, matters here.
                using (new UnmanagedDllReference(BATTERY_EXTENDER_DLL_PATH)) { }
            }
            catch (AuthenticationException ex)
            {
                _Logger.Fatal("Library Unexpected Error.", ex);
                throw;
            }
        }

        /// <summary>
        /// Strings are marshalled as ANSI, and StdCall is used for both entry points.
        /// </summary>
        [DllImport(BATTERY_EXTENDER_DLL_PATH, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int getClusterId(string[] tableDiffs, int tableDiffsize);

        [DllImport(BATTERY_EXTENDER_DLL_PATH, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int getClusterIdV2(string[] tableDiffs, int tableDiffsize);

        /// <summary>
        /// calculateClusterId
        /// </summary>
        /// <param name="tableDiffs"></param>
        /// <param name="tableDiffsize"></param>
        /// <returns></returns>
        public int calculateClusterId(string[] tableDiffs, int tableDiffsize)
        {
            // Passes the array and the size unchanged to the native routine and returns its result
            // without any check.
            return getClusterId(tableDiffs, tableDiffsize);
        }

        /// <summary>
        /// calculateClusterIdV2
        /// </summary>
        /// <param name="tableDiffs"></param>
        /// <param name="tableDiffsize"></param>
        /// <returns></returns>
        public int calculateClusterIdV2(string[] tableDiffs, int tableDiffsize)
        {
            return getClusterIdV2(tableDiffs, tableDiffsize);
        }
    }
}
