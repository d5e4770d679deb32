using Quartz;
using System;
using System.Threading.Tasks;

namespace Torritix.Pla.P1.MessageClient
{
    /// <summary>
    /// Quartz job: sends the queued events in batches (job data "config-*" and "setting-*").
    /// </summary>
    [DisallowConcurrentExecution]
    internal class SendMessageJob : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            JobDataMap data = context.JobDetail.JobDataMap;
            MessageClientConfiguration configuration = new MessageClientConfiguration
            {
                ApiKey = data.GetString("config-ApiKey"),
                SecretKey = data.GetString("config-SecretKey"),
                Timeout = int.Parse(data.GetString("config-Timeout")),
                WebSvcEndPoint = data.GetString("config-WebSvcEndPoint"),
                FolderPath = data.GetString("setting-FolderPath"),
                ApplicationVersion = data.GetString("config-AppVersion"),
                UserProxy = data.Get("config-Proxy") as ProxySettings
            };

            try
            {
                MessageHelper.SendBatchEvents(configuration, configuration.FolderPath, int.Parse(data.GetString("setting-Batch-Size")), data.Get("config-DecryptionCallback") as DecryptionHelper);
            }
            catch (Exception ex)
            {
                throw new JobExecutionException(ex, false);
            }

            return Task.CompletedTask;
        }
    }
}
