namespace MaxxAudioPro
{
	/// <summary>
	/// No member is 0, so a default-initialised value matches neither named state.
	/// </summary>
	public enum DefaultDeviceState
	{
		/// <summary>
		/// Default device is available.
		/// </summary>
		DeviceIsDefault = 1,
		/// <summary>
		/// Default device is NOT available.
		/// </summary>
		DeviceIsNotDefault = 2,
	};
}
