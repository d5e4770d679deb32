namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The outcome of adding a toast to or removing it from the action center
    /// </summary>
    public enum ToastAddRemoveResult
    {
        Success,
        Failed,
        Added,
        AppIdNotFound,
        FIDA,
        LaunchningUI
    }
}
