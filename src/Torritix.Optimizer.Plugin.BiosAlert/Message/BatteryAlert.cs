/*
 * Battery user message. It decodes the cause word into battery cause flags and picks the text by
 * cause and, for an unknown battery, by battery category. A help link is set only for an unknown
 * battery.
 */
using System;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message
{
    internal class BatteryAlert : UserMessage
    {
        [Flags]
        private enum BatteryCause : UInt16
        {
            BatteryUnknown = 1,
            CommunicationIssue = 2,
            HealthGood_Caution1 = 4,
            HealthFair_Caution2 = 8,
            HealthPoor_Replace = 16,
            HealthError_PermFail = 32,
            ReserveBatteryInsufficiantPower = 64,
            UnsupportedBatterySlice = 128
        }

        public override Enum Cause
        {
            get
            {
                return (BatteryCause)Data[UserMessageDataLayout.Cause];
            }
        }

        public BatteryAlert(ushort[] data) : base(data)
        {
            // Computed once; it stays null for every cause other than exactly BatteryUnknown.
            Url = ProcessBatterytypeUrl();
        }

        public override string Message
        {
            get
            {
                var retVal = String.Empty;
                var cause = (BatteryCause)Cause;
                // Exact equality, not HasFlag. A value of 5 (BatteryUnknown plus
                // HealthGood_Caution1) goes to the generic lookup instead.
                if (cause == BatteryCause.BatteryUnknown)
                {
                    // Any category other than these three leaves the text empty.
                    switch (Category)
                    {
                        case UserMessageCategory.NotebookBattery:
                            retVal = StringFinder.FindStringResource("NotebookBatteryUnknown");
                            break;
                        case UserMessageCategory.SliceBattery:
                            retVal = StringFinder.FindStringResource("SliceBatteryUnknown");
                            break;
                        case UserMessageCategory.DualBattery:
                            retVal = StringFinder.FindStringResource("DualBatteryUnknown");
                            break;
                    }
                }
                else
                {
                    // The key is the enum's ToString. For combined flags this is a list such as
                    // "CommunicationIssue, HealthGood_Caution1", which matches only a resource
                    // with that exact name.
                    retVal = StringFinder.FindStringResource(Cause);
                }
                return retVal;
            }
        }

        private String ProcessBatterytypeUrl()
        {
            string urlString = null;
            Enum _cause = Cause;
            // Compares names rather than values; for the single BatteryUnknown flag this is the
            // same as comparing the values.
            if ((_cause.ToString() == BatteryCause.BatteryUnknown.ToString()))
            {
                urlString = StringFinder.FindStringResource("BatteryURLInformation");
                return urlString;
            }
            return urlString;
        }
    }
}
