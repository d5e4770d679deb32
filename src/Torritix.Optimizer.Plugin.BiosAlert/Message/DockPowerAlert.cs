/*
 * Dock power message built on the adapter decoding. Only the below-system-minimum cause produces
 * text, and a remedy sentence is appended to it. The remedy uses its own resource key for
 * attaching an additional adapter, formatted with the Info2 word like the base remedy.
 */
using System;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message
{
    internal class DockPowerAlert : AdapterAlert
    {
        public override string Message
        {
            get
            {
                string messageString = string.Empty;

                //We only currently handle BelowSystemMinimum
                if ((AdapterCause)Cause == AdapterCause.BelowSystemMinimum)
                {
                    messageString = StringFinder.FindStringResource("DockPowerCapabilityBelowSystemMinimum");
                }

                // Another cause, or a missing resource, returns empty. When the remedy flag is
                // absent, the result ends in a trailing space.
                if (!String.IsNullOrEmpty(messageString))
                {
                    var remedy = ProcessDockPowerRemedy(Data);
                    return (messageString + " " + remedy);
                }

                return string.Empty;
            }
        }

        public DockPowerAlert(UInt16[] data) : base(data)
        {
        }

        private string ProcessDockPowerRemedy(UInt16[] data)
        {
            string remedyString = string.Empty;
            AdapterRemedy remedy = (AdapterRemedy)data[UserMessageDataLayout.Remedy];

            // We only support one remedy today (excluding the None type)
            if (remedy.HasFlag(AdapterRemedy.AttachCorrectWattageAdapter))
            {
                remedyString = String.Format(StringFinder.FindStringResource("AttachAdditionalPowerAdapterToSystem"), data[UserMessageDataLayout.Info2]);
            }
            return remedyString;
        }
    }
}
