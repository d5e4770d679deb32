using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace RalveZa.Contract.PowerManager
{
    /// <summary>
    /// State of Battery Saver (part of OS) that we're aware of
    /// </summary>
    [Serializable]
    [DataContractAttribute(Name = "BatterySaverState")]
    [TypeConverter(typeof(ObjectToStringConverter<BatterySaverState, BatterySaverStatePropertyBuilder>))]
    public class BatterySaverState
    {
        /// <summary>
        /// Whether or not manual / threshold enabling of Battery Saver is enabled
        /// </summary>
        [DataMemberAttribute(Name = "Enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Whether or not Battery Saver is active
        /// </summary>
        [DataMemberAttribute(Name = "Active")]
        public bool Active { get; set; }

        /// <summary>
        /// Battery charge % level that will trigger Battery Saver to become active, while threshold-based triggering is enabled
        /// </summary>
        [DataMemberAttribute(Name = "BatteryChargeTrigger")]
        public uint BatteryChargeTrigger { get; set; }
    }

    /// <summary>
    /// Builds the string form that the TypeConverter on BatterySaverState uses.
    /// </summary>
    internal class BatterySaverStatePropertyBuilder : PropertyBuilder
    {
        protected override void AppendProperties(object value)
        {
            var bs = value as BatterySaverState;

            // Any other type, or null, gives null above, and then nothing is appended.
            if (bs != null)
            {
                AppendProperty("Enabled", bs.Enabled.ToString());
                AppendProperty("Active", bs.Active.ToString());
                // Written as a bare number with no percent sign, so a trigger of 20 gives "20".
                AppendProperty("BatteryChargeTrigger", bs.BatteryChargeTrigger.ToString());
            }
        }
    }
}
