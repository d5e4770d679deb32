namespace Torritix.Enterprise.Client.Framework.Communication
{
    /// <summary>
    /// Marks who the current plugin call comes from: <see cref="ExternalRequestContext" /> or <see cref="InternalRequestContext" />.
    /// </summary>
    public interface IRequestContext
    {
    }
}
