namespace RalveZa.Contract.BiosAlert
{
    public interface IBiosAlert : IContract
    {
    }
}
