using System;


namespace Torritix.Obviria.Scheduler
{
    public sealed class DataChangedEventArgs : EventArgs
    {

        public DataChangedEventArgs(ChangeSource changeSource)
        {

            ChangeSource = changeSource;

        }

        public ChangeSource ChangeSource { get; }

    }

}
