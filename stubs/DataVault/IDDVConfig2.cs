// Stands in for the DataVault COM interface IDDVConfig2: the clients that want the collector in performance mode.
namespace Torritix.DataVault.CollectorAPI
{
    public interface IDDVConfig2
    {
        void TurnOnPerformanceMode(string clientName);

        void TurnOffPerformanceMode(string clientName);
    }
}
