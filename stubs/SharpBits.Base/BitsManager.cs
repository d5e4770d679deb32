// Stands in for SharpBITS.Base.BitsManager: the BITS queue of this process, with its change events.
using System;
using System.Collections.Generic;

namespace SharpBits.Base
{
    public class BitsManager : IDisposable
    {
        private static readonly Dictionary<Guid, BitsJob> _Jobs = new Dictionary<Guid, BitsJob>();

        public event EventHandler<BitsInterfaceNotificationEventArgs> OnInterfaceError;
        public event EventHandler<NotificationEventArgs> OnJobAdded;
        public event EventHandler<NotificationEventArgs> OnJobModified;
        public event EventHandler<NotificationEventArgs> OnJobRemoved;
        public event EventHandler<NotificationEventArgs> OnJobTransferred;
        public event EventHandler<ErrorNotificationEventArgs> OnJobError;

        public BitsJob CreateJob(string displayName, JobType jobType)
        {
            if (jobType != JobType.Download)
            {
                throw new NotSupportedException("Only download jobs are served");
            }

            var job = new BitsJob(this, displayName);
            lock (_Jobs)
            {
                _Jobs.Add(job.JobId, job);
            }
            OnJobAdded?.Invoke(this, new NotificationEventArgs(job));
            return job;
        }

        public Dictionary<Guid, BitsJob> EnumJobs()
        {
            lock (_Jobs)
            {
                return new Dictionary<Guid, BitsJob>(_Jobs);
            }
        }

        public void Dispose()
        {
        }

        internal void Changed(BitsJob job, JobState state)
        {
            switch (state)
            {
                case JobState.Transferred:
                    OnJobTransferred?.Invoke(this, new NotificationEventArgs(job));
                    break;
                case JobState.Error:
                    OnJobError?.Invoke(this, new ErrorNotificationEventArgs(job, job.Error));
                    break;
                case JobState.Cancelled:
                case JobState.Acknowledged:
                    lock (_Jobs)
                    {
                        _Jobs.Remove(job.JobId);
                    }
                    OnJobRemoved?.Invoke(this, new NotificationEventArgs(job));
                    break;
                default:
                    OnJobModified?.Invoke(this, new NotificationEventArgs(job));
                    break;
            }
        }
    }
}
