namespace Torritix.Client.Framework.AutoUpdate.Common
{
    /// <summary>
    /// Result of the last install, written to the registry as &lt;Product&gt;-InstallStatus for the product to read.
    /// </summary>
    public enum InstallStatus
    {
        NoRebootRequired,
        RebootRequired,
        Failed,
        Incomplete,
    }
}
