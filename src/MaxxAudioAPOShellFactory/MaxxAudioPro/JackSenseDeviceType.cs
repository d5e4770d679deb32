using System;

namespace MaxxAudioPro
{
	/// <summary>
	/// Values identifying the different jack sense devices.
	/// </summary>
	[Flags]
	public enum JackSenseDeviceType
	{
		/// <summary>
		/// Each member is a separate bit, so devices combine with |. For example, headset plus
		/// headphone is 0x0014.
		/// </summary>
		DTMinIn = 0x0001,
		DTLineIn = 0x0002,
		DTHeadset = 0x0004,
		DTTorritixSpeakers = 0x0008,
		DTHeadphone = 0x0010,
		DTExternalSpeakers = 0x0020,
		DTSurroundSpeakersRear = 0x0040,
		DTSurroundSpeakersLFE = 0x0080,
		DTSurroundSpeakersSide = 0x0100,
		DTLineOut = 0x0200
	};
}
