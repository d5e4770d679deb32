namespace Torritix.Client.Framework.Common.LogFile
{
    public enum RolloverScheme
    {
        Daily,
    }
}
