namespace Torritix.Client.Framework.Common
{
    /// <summary>
    /// What the service manager does when the agent service fails.
    /// </summary>
    public enum FailureAction
    {
        Restart,
    }
}
