// Stands in for usis.Net.Bits.BackgroundCopyManager (the BITS job manager): keeps the jobs of this process.
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace usis.Net.Bits
{
    public sealed class BackgroundCopyManager
    {
        private static readonly ConcurrentDictionary<Guid, BackgroundCopyJob> _Jobs = new ConcurrentDictionary<Guid, BackgroundCopyJob>();

        private BackgroundCopyManager()
        {
        }

        public static BackgroundCopyManager Connect()
        {
            return new BackgroundCopyManager();
        }

        public BackgroundCopyJob CreateJob(string displayName, BackgroundCopyJobType type)
        {
            var job = new BackgroundCopyJob(displayName);
            _Jobs[job.Id] = job;
            return job;
        }

        /// <summary>
        /// As BITS: an unknown job is an error (BG_E_NOT_FOUND), not null.
        /// </summary>
        public BackgroundCopyJob GetJob(Guid jobId)
        {
            if (!_Jobs.TryGetValue(jobId, out BackgroundCopyJob job))
            {
                throw new COMException("The requested job was not found.", unchecked((int)0x80200001));
            }
            return job;
        }
    }
}
