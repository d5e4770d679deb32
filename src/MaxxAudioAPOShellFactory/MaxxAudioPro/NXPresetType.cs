namespace MaxxAudioPro
{
	public enum NXPresetType
	{
		/// <summary>
		/// Values run 0 to 5. MaxxPlay declares its own NXPresetType with different members.
		/// </summary>
		Dimension,
		Multimedia,
		MovieTheater,	// No loudness/limiter - "Revive" is disabled.
		Voice, // That is the OSD call "Voice"
		TorritixCinema,
		NxSpeakers	// Most of the shared dims1 processes are bypassed (only adapters processing remains).
	}
}
