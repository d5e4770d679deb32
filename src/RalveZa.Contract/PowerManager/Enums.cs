using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract.PowerManager
{
    /// <summary>
    /// Effective Power Mode.
    /// </summary>
    [Serializable]
    [DataContract(Name = nameof(EffectivePowerMode))]
    public enum EffectivePowerMode : uint
    {
        /// <summary>
        /// Battery Saver.
        /// </summary>
        [EnumMember(Value = "BatterySaver")]
        BestBatteryLife = 0,

        /// <summary>
        /// Balance between BetterBattery and BetterPerformance.
        /// </summary>
        [EnumMember]
        BetterBattery,

        /// <summary>
        /// Better Performance.
        /// </summary>
        [EnumMember(Value = "BestBatteryLife")]
        BetterPerformance,

        /// <summary>
        /// Balanced.
        /// </summary>
        [EnumMember(Value = "BetterPerformance")]
        Balanced,

        /// <summary>
        /// Best Performance.
        /// </summary>
        [EnumMember]
        BestPerformance,

        /// <summary>
        /// Invalid.
        /// </summary>
        [EnumMember]
        Invalid,

        [EnumMember]
        Dynamic
    }
}
