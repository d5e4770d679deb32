/*
 * Turbo mode change message with a category-then-cause layout. The cause word is read as turbo
 * mode flags, and its name is the key for the localized on or off text.
 */
using System;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message
{
    /// <summary>
    /// UsttModeChange data
    /// </summary>
    internal class UsttModeChangeAlert : MessageBase
    {
        /// <summary>
        /// UsttModeChange data layout
        /// </summary>
        private static class UsttModeChangeUserMessageDataLayout
        {
            public static readonly Int32 Category = 0;
            public static readonly Int32 Cause = 1;
            public static readonly Int32 DataSize = 2;
        }

        /// <summary>
        /// UsttModeChange message
        /// </summary>
        [Flags]
        private enum UsttModeCause : UInt16
        {
            TurboModeIsOff = 0x0001,
            TurboModeIsOn = 0x0002
        }

        public override Enum Cause
        {
            get
            {
                // Values other than 1 or 2 format as a number or a flag list, which matches only a
                // resource with that exact name.
                return (UsttModeCause)Data[UsttModeChangeUserMessageDataLayout.Cause];
            }
        }

        public override string Message
        {
            get
            {
                // An unmatched key yields an empty message, since the lookup returns empty rather
                // than null.
                return StringFinder.FindStringResource(Cause);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data"></param>
        public UsttModeChangeAlert(UInt16[] data) : base(data)
        {
        }
    }
}
