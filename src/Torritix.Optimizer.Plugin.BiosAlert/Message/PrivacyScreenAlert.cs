/*
 * Privacy screen on/off message. The cause word is read as privacy screen flags, and its enum name
 * is used as the resource key for the text.
 */
using System;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message
{
    /// <summary>
    /// Enhanced privacy mode data
    /// </summary>
    internal class PrivacyScreenAlert : MessageBase
    {
        /// <summary>
        /// Enhanced privacy data layout
        /// </summary>
        private static class PrivacyScreenUserMessageDataLayout
        {
            public static readonly Int32 Category = 0;
            public static readonly Int32 Cause = 1;
            public static readonly Int32 DataSize = 2;
        }

        /// <summary>
        /// Enhanced privacy message
        /// </summary>
        [Flags]
        private enum PrivacyScreenCause : UInt16
        {
            PrivacyScreenIsOff = 0x0001,
            PrivacyScreenIsOn = 0x0002
        }

        public override Enum Cause
        {
            get
            {
                // A value of 3 becomes "PrivacyScreenIsOff, PrivacyScreenIsOn" and 0 becomes "0".
                // Each matches only a resource with that exact name.
                return (PrivacyScreenCause)Data[PrivacyScreenUserMessageDataLayout.Cause];
            }
        }

        public override string Message
        {
            get
            {
                return StringFinder.FindStringResource(Cause);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data"></param>
        public PrivacyScreenAlert(UInt16[] data) : base(data)
        {
        }
    }
}
