// Part of the stand-in for WMI (System.Management): the BIOS diagnostics provider (root\dcim\sysman\diagnostics
// LegacyDiags.Execute), as the Battery plugin (016) calls it with the registers EAX-EDX: command 0x21A3 (battery
// information; function EBX[1] 0x2D answers whether battery analytics are on) and 0x26A3 (32-byte analytics block EBX[1]
// in EDX). EAX returns 1 on success, 0xFFFF on failure. The battery's analytics memory (BMU) is the LegacyDiags instance's
// BatteryAnalytics property (hex bytes, block 0 first: its bytes 1-2 give the data's length), read from the repository
// for the battery at BatteryLocation, with analytics on while AnalyticsEnabled.
using System.Globalization;
using System.Linq;

namespace System.Management
{
    internal static class LegacyDiagnostics
    {
        private const uint CmdBatteryInfo = 0x21A3;
        private const uint CmdBatteryAnalytics = 0x26A3;
        private const byte FunctionBatteryAnalytics = 0x2D;
        private const int BlockSize = 32;

        internal static uint Execute(ManagementBaseObject diags, ManagementBaseObject inParameters, ManagementBaseObject outParameters)
        {
            uint command = BitConverter.ToUInt32((byte[])inParameters["EaxVal"], 0);
            byte[] ebx = (byte[])inParameters["EbxVal"];
            byte[] edx = ((byte[])inParameters["EdxVal"]).ToArray();
            bool ok = false;

            if (ebx[0] == Convert.ToByte(diags["BatteryLocation"]))
            {
                if (command == CmdBatteryInfo && ebx[1] == FunctionBatteryAnalytics)
                {
                    ok = (bool)diags["AnalyticsEnabled"];
                }
                else if (command == CmdBatteryAnalytics)
                {
                    byte[] analytics = ((string)diags["BatteryAnalytics"]).Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                        .Select(b => byte.Parse(b, NumberStyles.HexNumber)).ToArray();
                    ok = (ebx[1] + 1) * BlockSize <= analytics.Length && edx.Length >= BlockSize;
                    if (ok)
                    {
                        Array.Copy(analytics, ebx[1] * BlockSize, edx, 0, BlockSize);
                    }
                }
            }

            outParameters["EaxVal"] = BitConverter.GetBytes(ok ? 1u : 0xFFFFu);
            outParameters["EbxVal"] = ebx;
            outParameters["EcxVal"] = inParameters["EcxVal"];
            outParameters["EdxVal"] = edx;
            return 0;
        }
    }
}
