namespace RalveZa.Contract.Battery
{
    public interface IBattery : IContract
    {
    }
}
