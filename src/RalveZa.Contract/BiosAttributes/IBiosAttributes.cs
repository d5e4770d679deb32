namespace RalveZa.Contract.BiosAttributes
{
    public interface IBiosAttributes : IContract
    {
    }
}
