/*
 * Abstracts the collector's installation folder, periodic instance, and per-client performance
 * mode switching.
 */
using Torritix.DataVault.CollectorAPI;

namespace RalveZa.Plugin.Analytics
{
	public interface IDdvComWrapper
	{
		string GetInstallationFolder();
		IDDVPeriodic2 GetPeriodicInstance();
		void TurnOnPerformanceMode(string clientName);
		void TurnOffPerformanceMode(string clientName);
	}
}
