/*
 * Fan failure message with its own two-word layout: category, then cause. The cause word is read
 * as fan failure flags and mapped to text. Catastrophic failure has its own string, while minimal
 * CPU or GPU failure fills a shared template with the localized component name.
 */
using System;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message
{
    internal class FanFailureAlert : MessageBase
    {
        [Flags]
        private enum FanFailureCause : UInt16
        {
            MinimalCpuFanFailure = 1,
            MinimalGpuFanFailure = 2,
            CatastrophicFanFailure = 4
        }

        /// <summary>
        /// Native String Table Translation
        /// </summary>
        public override Enum Cause
        {
            get
            {
                return (FanFailureCause)Data[FanFailureUserMessageDataLayout.Cause];
            }
        }

        public override string Message
        {
            get
            {
                string retVal = string.Empty;
                // Only single exact values match. Combined flags such as 3 (CPU and GPU), or 0,
                // return an empty message.
                if ((FanFailureCause)Cause == FanFailureCause.CatastrophicFanFailure)
                {
                    retVal = StringFinder.FindStringResource(FanFailureCause.CatastrophicFanFailure);
                }
                else if ((FanFailureCause)Cause == FanFailureCause.MinimalCpuFanFailure)
                {
                     // The template and the component name are looked up separately. A missing
                     // template gives an empty result, because formatting an empty string yields
                     // empty.
                     retVal = string.Format(StringFinder.FindStringResource("MinimalFanFailure"), StringFinder.FindStringResource("Cpu"));
                }
                else if ((FanFailureCause)Cause == FanFailureCause.MinimalGpuFanFailure)
                {
                    retVal = string.Format(StringFinder.FindStringResource("MinimalFanFailure"), StringFinder.FindStringResource("Gpu"));
                }
                return retVal;
            }
        }

        /// <summary>
        /// Fan failure data layout
        /// </summary>
        private static class FanFailureUserMessageDataLayout
        {
            public static readonly Int32 Category = 0;

            public static readonly Int32 Cause = 1;

            public static readonly Int32 DataSize = 2;
        }

        public FanFailureAlert(UInt16[] data) :
            base(data)
        {
        }
    }
}
