namespace RalveZa.Contract.MemoryPerformance
{
    public interface IMemoryPerformance : IContract
    {
    }
}
