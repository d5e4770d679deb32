namespace Torritix.Client.Framework.Agent
{
    public class RebootSettings
    {
        public int NumSecondsBetweenDelays { get; set; }

        public int NumSecondsBeforeShutdown { get; set; }

        public int NumDelays { get; set; }
    }
}
