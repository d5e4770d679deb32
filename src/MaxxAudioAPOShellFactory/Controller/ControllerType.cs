namespace MaxxAudioAPOShellFactory.Controller
{
	/// <summary>
	/// Enumeration of supported controller types.
	/// </summary>
	public enum ControllerType
	{
		/// <summary>
		/// Values follow declaration order from 0, so inserting a member renumbers every member
		/// after it.
		/// </summary>
		RalveZa,
		MaxxPlay
	}
}
