namespace Torritix.Obviria.Interop
{
    /// <summary>
    /// Levels of impersonation of a token
    /// </summary>
    public enum SECURITY_IMPERSONATION_LEVEL
    {
        SecurityAnonymous,
        SecurityIdentification,
        SecurityImpersonation,
        SecurityDelegation
    }
}
