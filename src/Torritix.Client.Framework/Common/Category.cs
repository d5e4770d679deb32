namespace Torritix.Client.Framework.Common
{
    public enum Category
    {
        AppsAutoUpdate,
    }
}
