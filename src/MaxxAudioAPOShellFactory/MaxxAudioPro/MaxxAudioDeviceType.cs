namespace MaxxAudioPro
{
	/// <summary>
	/// Values identifying the different audio devices.
	/// </summary>
	public enum MaxxAudioDeviceType
	{
		/// <summary>
		/// Members are numbered 0 to 7 in order, and speakers is the zero default.
		/// </summary>
		AudioDevice_Speakers = 0,
		AudioDevice_Headphones,
		AudioDevice_ExternalSpkrs,
		AudioDevice_TorritixSpkrs,
		AudioDevice_Headset,
		AudioDevice_SurroundSpeakers,
		AudioDevice_CustomDevice,
		AudioDevice_Television
	};
}
