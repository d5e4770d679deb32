/*
 * Privacy state-change message whose data holds which device changed and a status bit mask. The
 * change code selects a device (1 mic, 2 camera, 3 screen), and Status tests the bit for that
 * device. Cause combines the two into a locked or unlocked value, whose enum name is the key for
 * the localized text.
 */
using System;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message
{
    /// <summary>
    /// Enhanced privacy mode data
    /// </summary>
    public class PrivacyAlert : MessageBase
    {
        /// <summary>
        /// Enhanced privacy data layout
        /// </summary>
        private static class PrivacyAlertDataLayout
        {
            public static readonly Int32 Category = 0;
            public static readonly Int32 ChangeCode = 1;
            public static readonly Int32 Status = 2;
        }

        /// <summary>
        /// Enhanced privacy message
        /// </summary>
        private enum PrivacyAlertCause : UInt16
        {
            /// <summary>
            /// Sequential values, not flags; they matter only as resource names through ToString.
            /// </summary>
            MicLocked = 0,

            MicUnlocked = 1,

            CameraLocked = 2,

            CameraUnlocked = 3,

            SafeScreenOff = 4,

            SafeScreenOn = 5
        }

        public enum PrivacyAlertChangeCode : UInt16
        {
            Mic = 1,
            Camera = 2,
            Screen = 3
        }

        public PrivacyAlertChangeCode ChangeCode => (PrivacyAlertChangeCode)Data[PrivacyAlertDataLayout.ChangeCode];

        public Boolean Status
        {
            get
            {
                // The bit index is the change code minus one. Camera (2) tests bit 1, so a status
                // word of 0b010 means camera on. For a change code of 0 the shift is -1, which C#
                // masks to 31, so a 16-bit status word never matches.
                Int32 shift = (UInt16)ChangeCode - 1;
                return (Data[PrivacyAlertDataLayout.Status] & (1 << shift)) > 0;
            }
        }

        public int Device { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data"></param>
        public PrivacyAlert(UInt16[] data) : base(data)
        {
        }

        public override Enum Cause
        {
            get
            {
                // The default of MicLocked means any unrecognised change code is reported as mic
                // locked.
                PrivacyAlertCause cause = PrivacyAlertCause.MicLocked;

                switch (ChangeCode)
                {
                    case PrivacyAlertChangeCode.Mic:
                        // Status true maps to the unlocked state for mic and camera, but to
                        // SafeScreenOn for the screen.
                        cause = Status ? PrivacyAlertCause.MicUnlocked : PrivacyAlertCause.MicLocked;
                        break;

                    case PrivacyAlertChangeCode.Camera:
                        cause = Status ? PrivacyAlertCause.CameraUnlocked : PrivacyAlertCause.CameraLocked;
                        break;

                    case PrivacyAlertChangeCode.Screen:
                        cause = Status ? PrivacyAlertCause.SafeScreenOn : PrivacyAlertCause.SafeScreenOff;
                        break;
                }

                return cause;
            }
        }

        public override string Message
        {
            get
            {
                //Localizaiton Lookup for HeadsUp Text

                return StringFinder.FindStringResource(Cause);
            }
        }
    }
}
