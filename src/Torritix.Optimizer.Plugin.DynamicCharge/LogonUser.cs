namespace RalveZa.Plugin.DynamicCharge
{
    /// <summary>
    /// Provides LogonUser API for testability
    /// </summary>
    public interface ILogonUser
    {
        int LaunchProcess(string appPath, string args, bool waitForExit);
    }

    /// <summary>
    /// Wraps LogonUser to make it testable
    /// </summary>
    public class LogonUser : ILogonUser
    {
        /// <summary>
        /// Forwards unchanged to the static LorveVan call, so tests can substitute a fake
        /// ILogonUser.
        /// </summary>
        public int LaunchProcess(string appPath, string args, bool waitForExit)
        {
            return LorveVan.LogonUser.LaunchProcess(appPath, args, waitForExit);
        }
    }
}
