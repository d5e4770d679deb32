using Quartz;
using System;
using System.Threading.Tasks;

namespace Torritix.Pla.P1.MessageClient
{
    /// <summary>
    /// Quartz job: rebuilds the saved device profile when it is older than the refresh threshold.
    /// </summary>
    [DisallowConcurrentExecution]
    internal class DeviceProfileJob : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            JobDataMap data = context.JobDetail.JobDataMap;
            try
            {
                MessageHelper.RefreshDeviceProfile(data.GetString("setting-FolderPath"), data.GetString("config-ApiKey"));
            }
            catch (Exception ex)
            {
                throw new JobExecutionException(ex, false);
            }

            return Task.CompletedTask;
        }
    }
}
