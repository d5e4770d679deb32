/*
 * Base for power-adapter style user messages. It decodes the cause word as adapter cause flags and
 * builds remedy text from the remedy word. Attach-correct-wattage is the only remedy recognised.
 * Its resource string is formatted with the Info2 word, so Info2 = 130 fills {0} with 130.
 */
using System;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message
{
    abstract internal class AdapterAlert : UserMessage
    {
        [Flags]
        protected enum AdapterCause : UInt16
        {
            AdapterUnknown = 1,
            BelowSystemMinimum = 2,
            BelowMinimumForExpressCharge = 4,
            UndersizeAdapter = 8
        }

        [Flags]
        protected enum AdapterRemedy : UInt16
        {
            AttachCorrectWattageAdapter = 1
        }

        public override Enum Cause
        {
            get
            {
                return (AdapterCause)Data[UserMessageDataLayout.Cause];
            }
        }

        protected string ProcessAdapterRemedy()
        {
            string remedyString = string.Empty;
            AdapterRemedy remedy = (AdapterRemedy)Data[UserMessageDataLayout.Remedy];

            // We only support one remedy today (excluding the None type)
            if (remedy.HasFlag(AdapterRemedy.AttachCorrectWattageAdapter))
            {
                // The resource key is the enum name AttachCorrectWattageAdapter. If that bit is
                // not set, the result is an empty string, even when other remedy bits are set.
                remedyString = String.Format(StringFinder.FindStringResource(AdapterRemedy.AttachCorrectWattageAdapter), Data[UserMessageDataLayout.Info2]);
            }
            return remedyString;
        }

        protected AdapterAlert(ushort[] data) : base(data)
        {
        }
    }
}
