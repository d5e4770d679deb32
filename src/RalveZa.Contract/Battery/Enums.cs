using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Battery
{
    /// <summary>
    /// Charging Mode
    /// </summary>
    [Serializable]
    [DataContract(Name = nameof(ChargingModes))]
    public enum ChargingModes : uint
    {
        /// <summary>
        /// Reserved
        /// </summary>
        [EnumMember]
        Reserved = 0,

        /// <summary>
        /// Standard Charge
        /// </summary>
        [EnumMember]
        StandardCharge = 1,

        /// <summary>
        /// Express Charge
        /// </summary>
        [EnumMember]
        ExpressCharge = 2,

        /// <summary>
        /// Predominately AC Use
        /// </summary>
        [EnumMember]
        PredominatelyAcUse = 3,

        /// <summary>
        /// Auto Mode
        /// </summary>
        [EnumMember]
        AutoMode = 4,

        /// <summary>
        /// Custom Mode
        /// </summary>
        [EnumMember]
        CustomMode = 5,

        /// <summary>
        /// Permanent Long Life Mode
        /// </summary>
        [EnumMember]
        PermanentLongLifeMode = 6,

        /// <summary>
        /// Advanced Charging Mode
        /// </summary>
        [EnumMember]
        AdvancedChargingMode = 7,

        /// <summary>
        /// Unknown Mode</summary>
        [EnumMember]
        UnknownMode = 0xFF,

        [EnumMember]
        DisabledLl,

        [EnumMember]
        BatteryIncapable
    }
}
