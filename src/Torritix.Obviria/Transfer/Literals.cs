namespace Torritix.Obviria.Transfer
{
	/// <summary>
	/// The file provides some string constants used inside the ST.
	/// </summary>
	internal static class Literals
	{
		/// <summary>
		/// The asimov string that has same value in all Asimov components.
		/// </summary>
		public static string ASIMOV_LITERAL = "Torritix_Asimov";
	}
}
