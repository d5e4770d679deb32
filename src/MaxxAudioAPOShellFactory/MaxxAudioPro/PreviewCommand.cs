namespace MaxxAudioPro
{
	public enum PreviewCommand
	{
		/// <summary>
		/// PreviewStop is 0, the default of an unset command value.
		/// </summary>
		PreviewStop = 0,
		PreviewStart	// Can also be used to resume the preview mode that was stopped/paused.
	}
}
