using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SharpBits.Base;
using Torritix.Obviria.Transfer;
using Xunit;

namespace RalveZa.Tests.Transfer
{
    public class FileTransferTests
    {
        [Fact]
        public async Task DownloadFromLocalServerEndsSuccess()
        {
            byte[] content = Encoding.UTF8.GetBytes("configuration " + Guid.NewGuid());
            Assert.Equal(TransferOperationStatus.Success, await DownloadAsync(200, content, out string path));
            Assert.Equal(content, File.ReadAllBytes(path));
        }

        [Fact]
        public async Task FileRefusedByServerEndsFailedWithoutFile()
        {
            Assert.Equal(TransferOperationStatus.Failed, await DownloadAsync(404, new byte[0], out string path));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void OperationWaitingBeforeItsStartIsStarted()
        {
            byte[] content = Encoding.UTF8.GetBytes("configuration " + Guid.NewGuid());
            Task<TransferOperationStatus> download = DownloadAsync(200, content, out string path, true);
            Assert.True(download.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(TransferOperationStatus.Success, download.Result);
        }

        [Fact]
        public void JobOfAnotherApplicationIsNotCancelled()
        {
            BitsJob job = new BitsManager().CreateJob("Other Application", JobType.Download);
            job.AddFile("http://localhost/a.cab", Path.GetTempFileName());
            job.AddFile("http://localhost/b.cab", Path.GetTempFileName());

            FileTransferManagerFactory.GetTransferManager(Guid.NewGuid().ToString());

            Assert.NotEqual(JobState.Cancelled, job.State);
            job.Cancel();
        }

        [Fact]
        public void UnreachableServerIsRefusedBeforeTheOperation()
        {
            var manager = FileTransferManagerFactory.GetTransferManager(nameof(FileTransferTests));
            var uri = new Uri($"http://localhost:{FreePort()}/AppConfigSettings.cab");
            Action create = () => manager.CreateOperationAsync(uri, Path.GetTempFileName(), null);
            Assert.ThrowsAny<SocketException>(create);
        }

        private static Task<TransferOperationStatus> DownloadAsync(int statusCode, byte[] content, out string path, bool updatedBeforeStart = false)
        {
            int port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            listener.GetContextAsync().ContinueWith(request =>
            {
                var response = request.Result.Response;
                response.StatusCode = statusCode;
                response.OutputStream.Write(content, 0, content.Length);
                response.Close();
            });

            path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "AppConfigSettings.cab");
            var ended = new TaskCompletionSource<TransferOperationStatus>();
            var progress = new Progress<IFileTransferOperation>(operation =>
            {
                if (operation.TransferStatus != TransferOperationStatus.Waiting && operation.TransferStatus != TransferOperationStatus.Transferring)
                {
                    ended.TrySetResult(operation.TransferStatus);
                }
            });
            var manager = FileTransferManagerFactory.GetTransferManager(nameof(FileTransferTests));
            var transfer = manager.CreateOperationAsync(new Uri($"http://localhost:{port}/AppConfigSettings.cab"), path, progress).Result;
            transfer.NoProgressTimeout = 0;
            if (updatedBeforeStart)
            {
                // as the manager's timer may do between the operation's creation and its start
                ((BITSFileTransferOperation)transfer).UpdateTransferStatus();
            }

            transfer.Start();
            return ended.Task.ContinueWith(status =>
            {
                listener.Close();
                return status.Result;
            });
        }

        private static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
