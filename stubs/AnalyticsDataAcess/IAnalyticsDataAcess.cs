// Stands in for the vendor's AnalyticsDataAcess.IAnalyticsDataAcess: reader of the ExpressConnect activity database.
using System;

namespace AnalyticsDataAcess
{
    public interface IAnalyticsDataAcess : IDisposable
    {
        IMachineData GetMachineData();
    }
}
