/*
 * Reads and writes a registry value holding the location setting, treating the string Allow as
 * enabled and writing Deny to disable.
 */
using System;
using Microsoft.Win32;

namespace RalveZa.Plugin.PowerManager.Power
{
    public class Location
    {
        private static string _Allow = "Allow";

        private readonly Func<Object> _GetRegistry = () => Registry.GetValue(
            WindowsDefns.LocationKey, WindowsDefns.LocationName, "NOT FOUND");

        private readonly Action<string> _SetRegistry = value => Registry.SetValue
            (WindowsDefns.LocationKey, WindowsDefns.LocationName, value);

        /// <summary>
        /// Sets Enabled only when the value equals Allow. A missing value yields the NOT FOUND
        /// default, and other strings such as Deny also leave Enabled false; both cases return
        /// true. A missing key makes GetValue return null, and the exception from Equals is caught,
        /// so the method returns false.
        /// </summary>
        public bool GetCurrentState(out bool Enabled)
        {
            Enabled = false;
            try
            {
                var val = _GetRegistry();
                if (val.Equals("NOT FOUND"))
                {
                    Enabled = false;
                }
                else if (val.Equals(_Allow))
                {
                    Enabled = true;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Registry errors, such as denied access, are caught and reported as false.
        /// </summary>
        public bool Disable()
        {
            try
            {
                _SetRegistry("Deny");
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool Enable()
        {
            try
            {
                _SetRegistry(_Allow);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
