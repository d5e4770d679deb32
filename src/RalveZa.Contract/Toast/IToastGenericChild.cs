namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// An element that can stand in the generic binding of a toast
    /// </summary>
    public interface IToastGenericChild
    {
    }
}
