/*
 * Reads which privacy devices the machine reports from the WMI DeviceState class and turns that
 * byte bitmask into PrivacyType flags, cached for the process in DevicesSupported.
 */
using Torritix.Obviria.Logger;
using System;
using System.Management;
using System.Collections.Generic;
using System.Linq;

namespace RalveZa.Plugin.Privacy
{
    /// <summary>
    /// Each member is one bit of the WMI byte and none is zero, so default(PrivacyType) can mean
    /// "not found".
    /// </summary>
    public enum PrivacyType : byte
    {
        Microphone = (1),
        Camera = (1 << 1),
        PrivacyScreen = (1 << 2),
    }
    internal class WmiDeviceStateHandler
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(WmiDeviceStateHandler));
        /// <summary>
        /// Lazy runs the query on first Value access and keeps the result, including an empty
        /// result after a failure.
        /// </summary>
        internal static Lazy<IEnumerable<PrivacyType>> DevicesSupported = new Lazy<IEnumerable<PrivacyType>>(() => WmiCallForPrivacy("DevicesSupported"));

        internal static IEnumerable<PrivacyType> WmiCallForPrivacy(string type)
        {
            try
            {
                ManagementScope scope = new ManagementScope(@"\ROOT\WMI");
                ObjectQuery query = new ObjectQuery($"SELECT * FROM DeviceState");

                foreach (var privacyState in (new ManagementObjectSearcher(scope, query)).Get())
                {
                    // Only the first DeviceState instance is read. A value of 5 gives Microphone
                    // and PrivacyScreen, and a missing class, missing property or unparsable value
                    // ends in the catch.
                    byte state = Byte.Parse(privacyState[type].ToString());
                    return ((PrivacyType[])Enum.GetValues(typeof(PrivacyType)))
                            .Where(e => (state & (byte)e) > 0);
                }
            }
            catch (Exception ex)
            {
                // The device may not contain DeviceState class.
                _Logger.Info("The Device may not contain DeviceState class.", ex);
            }

            // Reached after a failure or when the query returns no instances.
            return new List<PrivacyType>();
        }
    }
}
