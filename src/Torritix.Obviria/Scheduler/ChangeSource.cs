namespace Torritix.Obviria.Scheduler
{
    public enum ChangeSource
    {
        Undefined = 0,

        Internal,

        External
    }
}
