// Stands in for the DataVault COM interface IDDVRawPeriodicInterface2: hands out a reader of the periodic records.
namespace Torritix.DataVault.CollectorAPI
{
    public interface IDDVRawPeriodicInterface2
    {
        IDDVPeriodic2 GetPeriodicInstance();
    }
}
