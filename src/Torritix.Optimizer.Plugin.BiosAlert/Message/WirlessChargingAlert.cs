/*
 * Reads a wireless-charging alert, which uses a two-word layout (category, then cause) rather than
 * the six-word one. Its message is only the string resource for the cause bits, with no remedy
 * part.
 */
using System;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message
{
    class WirlessChargingAlert : MessageBase
    {
        private static class WirelessChargingUserMessageDataLayout
        {
            public static readonly int Category = 0;
            public static readonly int Cause = 1;
            public static readonly int DataSize = 2;
        }

        public override Enum Cause
        {
            get
            {
                // Here the cause sits at word 1, not at word 2 as in the six-word layout.
                return (WirelessChargingCause)Data[WirelessChargingUserMessageDataLayout.Cause];
            }
        }

        public override string Message
        {
            get
            {
                return StringFinder.FindStringResource(Cause);
            }
        }

        public WirlessChargingAlert(ushort[] data) : base(data)
        {
        }

        [Flags]
        private enum WirelessChargingCause : ushort
        {
            WirelessChargingThermalIssue = (1 << 0),
            WirelessChargingCoilOffset = (1 << 1)
        }
    }
}
