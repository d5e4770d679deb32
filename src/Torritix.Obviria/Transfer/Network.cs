using Torritix.Obviria.Interop;

namespace Torritix.Obviria.Transfer
{
	public static class Network
	{
		/// <summary>
		/// determine whether internet is connected or not
		/// </summary>
		/// <returns></returns>
		public static bool IsInternetConnected()
		{
			int connectionDescription;
			// The connection-state flags are discarded; only the Boolean result is returned.
			return WinInet.InternetGetConnectedState(out connectionDescription, 0);
		}
	}
}
