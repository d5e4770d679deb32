// Stands in for the vendor's AnalyticsDataAcess.IMachineData: the machine record of the ExpressConnect activity database.
namespace AnalyticsDataAcess
{
    public interface IMachineData
    {
        string GUID { get; }

        string Country { get; }

        string SystemModel { get; }

        string SystemManufacturer { get; }
    }
}
