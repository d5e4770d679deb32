using System;
using System.IO;
using Torritix.Pla.P1.MessageClient;
using Xunit;

namespace RalveZa.Tests.MessageClient
{
    [Collection(nameof(QueueMessageClient))]
    public class QueueMessageClientTests
    {
        [Fact]
        public void EventThatCannotBeSentIsQueuedOnDisk()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            QueueMessageClient client = QueueMessageClient.GetInstance(new MessageClientConfiguration
            {
                ApiKey = "key",
                SecretKey = "secret",
                Timeout = 5,
                WebSvcEndPoint = "http://localhost:1/",
                FolderPath = folder,
                ApplicationVersion = "1.0"
            }, value => value);
            try
            {
                client.LogEvent("DO-Test", 2.5);

                Assert.Single(Directory.GetFiles(folder, "*.txt", SearchOption.AllDirectories));
            }
            finally
            {
                client.Dispose();
                Directory.Delete(folder, true);
            }
        }
    }
}
