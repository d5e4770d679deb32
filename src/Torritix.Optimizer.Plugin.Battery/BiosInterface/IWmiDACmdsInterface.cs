/*
 * Declares the codes and packed layouts shared by the BIOS battery interfaces. BatteryInfoFunction
 * values go in the second EBX byte of WMIDiagsInterface's battery info command.
 * AdvanceBatteryConfig's marshaled size sets the return area of WmiDACmdsInterface's battery
 * commands, and DACmdArgAttribs marks which argument carries that area's offset. BatteryCapability
 * reads the capability word those commands return.
 */
using System;
using System.Runtime.InteropServices;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    public enum BatteryInfoFunction : byte
    {
        ManufacturerAccess         = 0x00,
        BatteryMode                = 0x03,
        Temperature                = 0x08,
        Voltage                    = 0x09,
        Current                    = 0x0A,
        RelativeStateOfCharge      = 0x0D,
        RemainingCapacity          = 0x0F,
        FullChargeCapacity         = 0x10,
        ChargerSpecInfo            = 0x11,
        ChargerMode                = 0x12,
        ChargerStatus              = 0x13,
        ChargingCurrent            = 0x14,
        ChargingVoltage            = 0x15,
        BatteryStatus              = 0x16,
        CycleCount                 = 0x17,
        DesignCapacity             = 0x18,
        DesignVoltage              = 0x19,
        SpecificationInfo          = 0x1A,
        ManufactureDate            = 0x1B,
        SerialNumber               = 0x1C,
        ManufacturerName           = 0x20,
        DeviceName                 = 0x21,
        DeviceChemistry            = 0x22,
        BatteryAnalytics           = 0x2D,
        DeviceEPPID                = 0x37,
    }

    /// <summary>
    /// Contained element description
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ContainedEncElements
    {
        /// <summary>
        /// With Pack = 1 these three bytes marshal to exactly 3 bytes, with no padding.
        /// </summary>
        public byte ContainedElementType;
        public byte ContainedElementMinimum;
        public byte ContainedElementMaximum;
    }

    /// <summary>
    /// Advanced battery configuration
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AdvanceBatteryConfig
    {
        /// <summary>
        /// Pack = 1 keeps the marshaled size free of padding. That size plus 4 becomes the return
        /// area of the battery commands, so it must be a multiple of 4.
        /// </summary>
        public uint Version;
        public WorkingHoursMasks SunWorkingHours, MonWorkingHours, TueWorkingHours, WedWorkingHours, ThuWorkingHours, FriWorkingHours, SatWorkingHours;
    }

    /// <summary>
    /// Each argument's pointer flag sits in its own byte: Arg1 at 0x01, Arg2 at 0x100, Arg3 at
    /// 0x10000 and Arg4 at 0x1000000. ArgTypePtr and Arg1IsPtr share the value 1.
    /// </summary>
    [Flags]
    public enum DACmdArgAttribs : uint
    {
        NoArgPtr = 0x00,
        ArgTypePtr = 0x01,
        Arg1IsPtr = 0x00001,
        Arg2IsPtr = 0x00100,
        Arg3IsPtr = 0x10000,
        Arg4IsPtr = 0x1000000
    }

    /// <summary>
    /// Bits combine, so a value of 0x05 means both StandardSupported and PredomACSupported.
    /// </summary>
    [Flags]
    public enum BatteryCapability : uint
    {
        StandardSupported = 0x01,
        ExpressSupported = 0x02,
        PredomACSupported = 0x04,
        AutoSupported = 0x08,
        CustomSupported = 0x10,
        PermLongLifeSupported = 0x20,
        AdvancedSupported = 0x40,
    }
}
