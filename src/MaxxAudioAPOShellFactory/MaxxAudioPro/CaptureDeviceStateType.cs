namespace MaxxAudioPro
{
	/// <summary>
	/// The values run 0 to 2, and 0 is also the default of an unset field.
	/// </summary>
	public enum CaptureDeviceStateType
	{
		/// <summary>
		/// Play back device is enabled. 
		/// </summary>
		eDefaultDeviceAvailable = 0,
		/// <summary>
		/// Play back device is disabled. 
		/// </summary>
		eDefaultDeviceNotAvailable = 1,
		/// <summary>
		/// No play back device exists.
		/// </summary>
		eDefaultDeviceNotSupported = 2
	};
}
