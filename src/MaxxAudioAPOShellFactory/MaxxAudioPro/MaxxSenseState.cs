namespace MaxxAudioPro
{
	/// <summary>
	/// Values run 0 to 4 in declaration order, so None is the zero default.
	/// </summary>
	public enum MaxxSenseState
	{
		/// <summary>
		/// MaxxSense state is none
		/// </summary>
		None = 0,
		/// <summary>
		/// MaxxSense state is Voip call
		/// </summary>
		Voip,
		/// <summary>
		/// MaxxSense state is UGC call
		/// </summary>
		UGC,
		/// <summary>
		/// MaxxSense disabled
		/// </summary>
		MaxxSenseDisabled,
		/// <summary>
		/// Lync, Skype - MaxxSense call is in action
		/// </summary>
		LyncSkypeCallActive,
	};
}
