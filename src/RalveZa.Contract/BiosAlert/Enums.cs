using System;

namespace RalveZa.Contract.BiosAlert
{
    /// <summary>
    /// Privacy mode bit mask
    /// </summary>
    [Flags]
    public enum PrivacyType : byte
    {
        /// <summary>
        /// Microphone sensor disabled
        /// </summary>
        Microphone = (1 << 0),

        /// <summary>
        /// Camera sensor disabled
        /// </summary>
        Camera = (1 << 1),

        /// <summary>
        /// Privacy screen is on
        /// </summary>
        PrivacyScreen = (1 << 2)
    }
}
