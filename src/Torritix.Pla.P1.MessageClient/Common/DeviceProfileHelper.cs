using Microsoft.Win32;
using System;
using System.Linq;
using System.Management;
using Torritix.Pla.P1.Common.Dto;

namespace Torritix.Pla.P1.Common
{
    /// <summary>
    /// Reads the device profile (service tag, serial, maker, model, OS) from WMI and the user's region.
    /// </summary>
    public static class DeviceProfileHelper
    {
        public static DeviceProfile GetProfile()
        {
            try
            {
                ManagementBaseObject bios = Query("SELECT SerialNumber FROM Win32_BIOS");
                ManagementBaseObject product = Query("SELECT IdentifyingNumber FROM Win32_ComputerSystemProduct");
                ManagementBaseObject system = Query("SELECT Manufacturer, Model FROM Win32_ComputerSystem");
                ManagementBaseObject os = Query("SELECT Version, OperatingSystemSKU, OSLanguage, InstallDate FROM Win32_OperatingSystem");

                return new DeviceProfile
                {
                    ServiceTag = Value(bios, "SerialNumber"),
                    SerialNumber = Value(product, "IdentifyingNumber"),
                    Manufacturer = Value(system, "Manufacturer"),
                    Model = Value(system, "Model"),
                    OsProfile = new OsProfile
                    {
                        OsVersion = Value(os, "Version"),
                        OSSKU = Value(os, "OperatingSystemSKU"),
                        OsLanguage = Value(os, "OSLanguage"),
                        GeoId = Registry.GetValue(@"HKEY_CURRENT_USER\Control Panel\International\Geo", "Nation", string.Empty)?.ToString(),
                        OobeDate = Value(os, "InstallDate")
                    }
                };
            }
            catch (Exception ex)
            {
                throw new WmiException("Device profile query failed", ex);
            }
        }

        private static ManagementBaseObject Query(string query)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                return searcher.Get().Cast<ManagementBaseObject>().FirstOrDefault();
            }
        }

        private static string Value(ManagementBaseObject instance, string property)
        {
            return instance?[property]?.ToString();
        }
    }
}
