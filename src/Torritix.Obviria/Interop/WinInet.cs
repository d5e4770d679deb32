using System.Runtime.InteropServices;

namespace Torritix.Obviria.Interop
{
	/// <summary>
	/// wininet.dll
	/// </summary>
	public static class WinInet
	{
		[DllImport("wininet.dll", SetLastError = true)]
		public static extern bool InternetGetConnectedState(out int lpdwFlags, int dwReserved);
	}
}
