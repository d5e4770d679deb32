namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The priority of a toast in the action center
    /// </summary>
    public enum ToastPriority
    {
        Default,
        High
    }
}
