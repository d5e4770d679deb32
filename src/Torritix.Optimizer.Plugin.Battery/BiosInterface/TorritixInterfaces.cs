/*
 * Holds integer constants in three holder classes: WMI-related identifiers, DACmd status codes,
 * and DACmd class and select values; no logic.
 */
using System;
using System.Management;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    /// <summary>
    /// AcpiWmi.mof related constants
    /// </summary>
    public class TorritixAcpiWmi
    {
        public const uint TorritixStr = 0x4C4C4544;
        public const uint WmiStr = 0x494D5720;
        public const uint Version = 0x00000001;
    }

    public class DACmdStatus
    {
        public const int Success = 0x00;
        public const int Eror = -1;
        public const int FnNotSupported = -2;
        public const int CmdNotSupported = -3;
        /// <summary>
        /// PasswordCorrect shares 0x00 with Success, so a check against either name matches the
        /// same status.
        /// </summary>
        public const int PasswordCorrect = 0x00;
        public const int PasswordNotCorrect = 0x02;
    }

    public class DACmds
    {
        public const ushort ClassAdminPassword = 0x0A;
        public const ushort SelectPwdProps = 0x03;
        public const ushort SelectVerifyPwd = 0x04;
        public const ushort ClassBattery = 0x08;
        public const ushort SelectGetBatteryInfo = 0x12;
        public const ushort SelectSetBatteryInfo = 0x13;
    }
}
