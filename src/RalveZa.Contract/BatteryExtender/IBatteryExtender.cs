namespace RalveZa.Contract.BatteryExtender
{
    public interface IBatteryExtender : IContract
    {
    }
}
