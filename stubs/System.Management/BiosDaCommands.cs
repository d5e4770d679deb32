// Part of the stand-in for WMI (System.Management): the BIOS's DA command interface (ACPI-WMI root\wmi BFn.DoBFn), as
// the Battery plugin (016) calls it: the BDat buffer holds the command (class, select, arg1-4, res1-4, then the argument
// attributes, the length and the buffer that follow); the answer is the same buffer with res1-4 filled in. The BIOS
// state that the commands read and change is the BFn instance's (the repository's) battery properties: BatteryLocation,
// ChargingMode, StartChargeLimit, StopChargeLimit, ChargingCapability (bit n-1 for mode n), AllowStartRangeLimit,
// AllowStopRangeLimit, DeadBandGranularity. A mode set is what the next read returns, after a restart too: the mode and
// limits set are kept, as the BIOS keeps them, in the state file Wmi/BFn.state beside System.Management.dll (or the file
// that the environment variable WMI_BFN_STATE names), "NAME VALUE" lines read at each call over the repository's values.
using System.IO;
using System.Linq;

namespace System.Management
{
    internal static class BiosDaCommands
    {
        private const ushort ClassBattery = 0x08;
        private const ushort SelectGetBatteryInfo = 0x12;
        private const ushort SelectSetBatteryInfo = 0x13;
        private const int Success = 0;
        private const int Error = -1;
        private const int CmdNotSupported = -3;
        private static readonly string[] _KeptProperties = { "ChargingMode", "StartChargeLimit", "StopChargeLimit" };

        private static string StatePath => Environment.GetEnvironmentVariable("WMI_BFN_STATE") ?? Path.Combine(Repository.Folder, "BFn.state");

        internal static uint DoBFn(ManagementBaseObject bios, ManagementBaseObject inParameters, ManagementBaseObject outParameters)
        {
            if (File.Exists(StatePath))
            {
                foreach (string[] line in File.ReadAllLines(StatePath).Select(l => l.Split(' ')))
                {
                    bios[line[0]] = byte.Parse(line[1]);
                }
            }

            byte[] buffer = ((byte[])((ManagementBaseObject)inParameters["Data"])["Bytes"]).ToArray();
            ushort cmdClass = BitConverter.ToUInt16(buffer, 0);
            ushort select = BitConverter.ToUInt16(buffer, 2);
            byte[] arg1 = BitConverter.GetBytes(BitConverter.ToUInt32(buffer, 4));
            byte[] arg2 = BitConverter.GetBytes(BitConverter.ToUInt32(buffer, 8));
            int result = CmdNotSupported;

            if (cmdClass == ClassBattery && arg1[1] != Convert.ToByte(bios["BatteryLocation"]))
            {
                result = Error;
            }
            else if (cmdClass == ClassBattery && select == SelectGetBatteryInfo && arg1[0] == 0x03)
            {
                Write(buffer, 24, Pack(bios["ChargingMode"], bios["StartChargeLimit"], bios["StopChargeLimit"], 0));
                Write(buffer, 28, Convert.ToUInt32(bios["ChargingCapability"]));
                Write(buffer, 32, Pack(bios["AllowStartRangeLimit"], bios["AllowStopRangeLimit"], bios["DeadBandGranularity"], bios["BatteryLocation"]));
                result = Success;
            }
            else if (cmdClass == ClassBattery && select == SelectSetBatteryInfo && arg1[0] == 0x00)
            {
                bool supported = arg2[0] >= 1 && arg2[0] <= 7 && (Convert.ToUInt32(bios["ChargingCapability"]) & (1u << (arg2[0] - 1))) != 0;
                bool inRange = arg2[1] >= Convert.ToByte(bios["AllowStartRangeLimit"]) && arg2[2] <= Convert.ToByte(bios["AllowStopRangeLimit"])
                    && arg2[2] - arg2[1] >= Convert.ToByte(bios["DeadBandGranularity"]);
                if (supported && inRange)
                {
                    bios["ChargingMode"] = arg2[0];
                    bios["StartChargeLimit"] = arg2[1];
                    bios["StopChargeLimit"] = arg2[2];
                    File.WriteAllLines(StatePath, _KeptProperties.Select(name => name + " " + bios[name]));
                    result = Success;
                }
                else
                {
                    result = Error;
                }
            }

            Write(buffer, 20, unchecked((uint)result));
            var data = new ManagementBaseObject(bios.NamespacePath, "BDat");
            data["Bytes"] = buffer;
            outParameters["Data"] = data;
            return 0;
        }

        private static uint Pack(object byte0, object byte1, object byte2, object byte3)
        {
            return BitConverter.ToUInt32(new[] { Convert.ToByte(byte0), Convert.ToByte(byte1), Convert.ToByte(byte2), Convert.ToByte(byte3) }, 0);
        }

        private static void Write(byte[] buffer, int offset, uint value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, buffer, offset, 4);
        }
    }
}
