using System;
using System.Runtime.InteropServices;

using RalveZa.Contract.Battery;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    #region Various Bios enums and structures

    public enum WorkingHoursMasks : uint
    {
        /// <summary>
        /// Selects the minutes bits in the Begin Of Day Time
        /// </summary>
        BeginOfDayMinutes = 0x3,
        /// <summary>
        /// Selects the hours bits in the Begin Of Day Time
        /// </summary>
        BeginOfDayHours = 0x7C,
        /// <summary>
        /// Reserved - do not use
        /// </summary>
        Reserved1 = 0x0080,
        /// <summary>
        /// Selects the work period minutes in the Work Period
        /// </summary>
        WorkPeriodMinutes = 0x300,
        /// <summary>
        /// Selects the work period hours in the Work Period
        /// </summary>
        WorkPeriodHours = 0x7C00,
        /// <summary>
        /// Reserved - do not use
        /// </summary>
        Reserved2 = 0x8000,
        /// <summary>
        /// Reserved - do not use
        /// </summary>
        Reserved3 = 0xFFFF0000,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMBiosTableHeader
    {
        public byte Used20CallingMethod;
        public byte SMBiosMajorVersion;
        public byte SMBiosMinorVersion;
        public byte DMIRevision;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMBiosRecordHdr
    {
        public SMBIOSRecordType TypeID;
        public byte Length;
        public UInt16 Handle;
    }

    #endregion

    #region SMBios Structures
    /// <summary>
    /// Bits per flag definitions for the MiscBiosInfo Structure
    /// </summary>
    /// 
    [Flags]
    public enum MiscBiosFlags : UInt16
    {
        RemoteBiosUpdate =     1<<0,
        ACPIWmi =              1<<1,
        CableDetect =          1<<2,
        KeyboardIllumination = 1<<3,
        IlluminationMethod =   1<<4,
        ATGSystem =            1<<5,
        BSSEvents =            1<<6,
        AltLocking =           1<<7
    }

    /// <summary>
    /// SMBios system enclosure structure
    /// </summary>
    /// 
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SMBiosSystemEnclosure
    {
        public byte Manufacturer;
        public byte Type;
        public byte Version;
        public byte SerialNumber;
        public byte AssetTag;
        public byte BootupState;
        public byte PowerSupplyState;
        public byte ThermalState;
        public byte SecurityStatus;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.U1)]
        public byte[] OemDefined;
        public byte Height;
        public byte NumberofPowerCords;
        public byte ContainedElementCount;
        public byte ContainedElementRecordLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1, ArraySubType = UnmanagedType.Struct)]
        public ContainedEncElements[] ContainedElements;
    }

    /// <summary>
    /// SMBios records types
    /// </summary>
    /// 
    public enum SMBIOSRecordType : byte
    {
        BiosInformation   = 0,
        SystemInformation = 1,
        BaseboardInfo     = 2,
        SystemEnclosure   = 3,
        OEMStrings        = 11,
        Battery           = 22,
        MiscBiosFlags     = 177,
        DAToken           = 218
    }

    #endregion
}
