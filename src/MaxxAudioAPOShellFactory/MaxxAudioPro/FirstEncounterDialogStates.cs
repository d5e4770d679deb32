namespace MaxxAudioPro
{
	/// <summary>
	/// Defines the possible states of the "first encounter" dialog used to ask users to disable Dells
	/// audio processing and enable the corresponding Waves sound enhancements.
	/// </summary>
	public enum FirstEncounterDialogStates
	{
		/// <summary>
		/// Numbering is implicit from 0 to 4, and eFED_None is the zero default.
		/// </summary>
		eFED_None,
		eFED_EnabledByUser,
		eFED_FullyEnabled,
		eFED_UserPressedNotNow,
		eFED_UserActivatedNx
	};
}
