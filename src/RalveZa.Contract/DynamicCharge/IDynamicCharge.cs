namespace RalveZa.Contract.DynamicCharge
{
    public interface IDynamicCharge : IContract
    {
    }
}
