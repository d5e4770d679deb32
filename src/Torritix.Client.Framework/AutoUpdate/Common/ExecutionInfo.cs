using System;
using Torritix.Client.Framework.AutoUpdate.Interfaces;

namespace Torritix.Client.Framework.AutoUpdate.Common
{
    /// <summary>
    /// One installer that auto-update has downloaded and queued for the update manager.
    /// </summary>
    [Serializable]
    public class ExecutionInfo
    {
        public string FilePath { get; set; }

        public string Arguments { get; set; }

        public string Hash { get; set; }

        public HashType HashType { get; set; }

        public bool RebootEnabled { get; set; }

        public int SnoozeNagFrequency { get; set; }

        public int ForceRebootTime { get; set; }

        public int MaxSnoozes { get; set; }
    }
}
