/*
 * Parameterless callback whose whole result is a single bool.
 */
namespace Torritix.Enterprise.Client.Framework.Settings
{
    public delegate bool IsActivePropertyDelegate();
}
