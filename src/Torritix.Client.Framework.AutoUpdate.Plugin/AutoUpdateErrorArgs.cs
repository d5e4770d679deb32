using System;
using Torritix.Client.Framework.AutoUpdate.Interfaces;

namespace Torritix.Client.Framework.AutoUpdate.Plugin
{
    public class AutoUpdateErrorArgs : EventArgs, IAutoUpdateErrorArgs
    {
        public AutoUpdateErrorArgs(AutoUpdateError error)
        {
            Error = error;
        }

        public AutoUpdateError Error { get; }
    }
}
