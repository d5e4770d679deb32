namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// An element that can stand in an adaptive subgroup of a toast
    /// </summary>
    public interface IToastAdaptiveSubGroupItem
    {
    }
}
