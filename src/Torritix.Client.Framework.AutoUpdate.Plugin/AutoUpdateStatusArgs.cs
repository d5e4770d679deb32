using System;
using Torritix.Client.Framework.AutoUpdate.Interfaces;

namespace Torritix.Client.Framework.AutoUpdate.Plugin
{
    public class AutoUpdateStatusArgs : EventArgs, IAutoUpdateStatusArgs
    {
        public AutoUpdateStatusArgs(AutoUpdateStatus status)
        {
            Status = status;
        }

        public AutoUpdateStatus Status { get; }
    }
}
