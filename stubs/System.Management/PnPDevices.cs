// Part of the stand-in for WMI (System.Management): the Win32_PnPEntity methods Enable and Disable, which start and stop
// a device of the repository as Device Manager does. A disabled device has ConfigManagerErrorCode 22
// (CM_PROB_DISABLED) and Status "Error"; an enabled one 0 and "OK". Neither needs a reboot.
namespace System.Management
{
    internal static class PnPDevices
    {
        private const uint Disabled = 22;

        internal static uint Enable(ManagementBaseObject device, ManagementBaseObject inParameters, ManagementBaseObject outParameters)
        {
            return SetEnabled(device, true, outParameters);
        }

        internal static uint Disable(ManagementBaseObject device, ManagementBaseObject inParameters, ManagementBaseObject outParameters)
        {
            return SetEnabled(device, false, outParameters);
        }

        private static uint SetEnabled(ManagementBaseObject device, bool enabled, ManagementBaseObject outParameters)
        {
            device["ConfigManagerErrorCode"] = enabled ? 0u : Disabled;
            device["Status"] = enabled ? "OK" : "Error";
            outParameters["RebootNeeded"] = false;
            return 0;
        }
    }
}
