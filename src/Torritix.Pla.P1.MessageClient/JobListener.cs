using Quartz;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torritix.Pla.P1.MessageClient
{
    /// <summary>
    /// Reports the jobs' failures and, after a profile refresh, asks the client to reload its profiles.
    /// </summary>
    internal class JobListener : IJobListener
    {
        public event EventHandler<ExceptionReachedEventArgs> Exception_Reached;

        public event Action<string> Reload_Profile;

        public string Name => "TorritixPlatinumJobListener";

        public Task JobToBeExecuted(IJobExecutionContext context, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task JobExecutionVetoed(IJobExecutionContext context, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }

        public Task JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (jobException != null)
            {
                Exception_Reached?.Invoke(this, new ExceptionReachedEventArgs(jobException.InnerException ?? jobException));
            }
            else if (context.JobDetail.JobType == typeof(DeviceProfileJob))
            {
                Reload_Profile?.Invoke(context.JobDetail.JobDataMap.GetString("setting-FolderPath"));
            }

            return Task.CompletedTask;
        }
    }
}
