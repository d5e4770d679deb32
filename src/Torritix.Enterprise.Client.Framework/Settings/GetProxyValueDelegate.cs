/*
 * Parameterless callback that supplies a value as an untyped object.
 */
namespace Torritix.Enterprise.Client.Framework.Settings
{
    public delegate object GetProxyValueDelegate();
}
