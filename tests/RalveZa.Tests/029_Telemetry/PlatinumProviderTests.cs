using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RalveZa.Contract.Telemetry;
using RalveZa.Plugin.Telemetry;
using Xunit;

namespace RalveZa.Tests.Telemetry
{
    // The provider's message client is 019's process-wide QueueMessageClient: one test of it at a time.
    [Collection(nameof(Torritix.Pla.P1.MessageClient.QueueMessageClient))]
    public class PlatinumProviderTests : IDisposable
    {
        private readonly List<PlatinumProvider> _Providers = new List<PlatinumProvider>();

        private readonly string _Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        private readonly ConcurrentQueue<string> _Sent = new ConcurrentQueue<string>();

        // The log-file service: answers each upload with the next status of _Answers (201 when none is left).
        private readonly HttpListener _Service = new HttpListener();
        private readonly ConcurrentQueue<(int Status, string Body)> _Answers = new ConcurrentQueue<(int, string)>();
        private readonly ConcurrentQueue<string> _Uploads = new ConcurrentQueue<string>();
        private readonly string _Url;

        public PlatinumProviderTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
            _Service.Prefixes.Add(_Url);
            _Service.Start();
            Task.Run(() =>
            {
                while (_Service.IsListening)
                {
                    var context = _Service.GetContext();
                    _Uploads.Enqueue(new StreamReader(context.Request.InputStream).ReadToEnd());
                    var answer = _Answers.TryDequeue(out var next) ? next : (Status: 201, Body: "");
                    context.Response.StatusCode = answer.Status;
                    var body = Encoding.UTF8.GetBytes(answer.Body);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });

            SetField("_BackupFolder", Path.Combine(_Folder, "Backup"));
            SetField("_EventsFolder", Path.Combine(_Folder, "Events"));
            SetField("_Impersonate", (Func<IDisposable>)(() => null));
            PlatinumClient.LogEventWithStringValueAsync = (tag, value) =>
            {
                _Sent.Enqueue(tag + "=" + value);
                return Task.CompletedTask;
            };
        }

        public void Dispose()
        {
            _Providers.ForEach(p => p.Dispose());
            _Service.Close();
            Directory.Delete(_Folder, true);
        }

        private static void SetField(string name, object value)
        {
            typeof(PlatinumProvider).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        private PlatinumProvider NewProvider()
        {
            var onboarding = new Onboarding { ApiKey = "key", ApiSecret = "secret", EndpointUrl = _Url };
            _Providers.Add(new PlatinumProvider(onboarding, onboarding, Path.Combine(_Folder, "Platinum"), "1.0"));
            return _Providers.Last();
        }

        private FileEvent NewFileEvent()
        {
            var path = Path.Combine(_Folder, "log.txt");
            File.WriteAllText(path, "log line");
            return new FileEvent(path, new List<SerializableKeyValuePair<string, string>> { new SerializableKeyValuePair<string, string>("Kind", "Test") });
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }

            Thread.Sleep(300);
        }

        private int Backups() => Directory.GetFiles(Path.Combine(_Folder, "Backup")).Length + Directory.GetFiles(Path.Combine(_Folder, "Events")).Length;

        [Fact]
        public void QueuedEventIsSentThroughPlatinumClient()
        {
            var provider = NewProvider();

            Assert.True(provider.Queue(new ScalarEvent(new EventTag("DO-Test"), new EventValue("on"))));

            WaitFor(() => _Sent.Contains("DO-Test=on"));
            Assert.Contains("DO-Test=on", _Sent);
        }

        [Fact]
        public void AComplexEventKeepsItsPairsInAnEventFile()
        {
            string path = Path.Combine(_Folder, "Complex.event");
            var pairs = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("Headless", "0") };

            Assert.True(LorveVan.ConfigurationFile.WriteToFile(new PlatinumEvent(new ComplexEvent(new EventTag("DO-Policy"), pairs)), path));

            Assert.True(LorveVan.ConfigurationFile.ReadFromFile(out PlatinumEvent read, path));
            Assert.Equal(pairs, ((ComplexEvent)read.Event).KeyValuePairs);
        }

        [Fact]
        public void FileEventIsBackedUpKeptAfterAFailedUploadAndResentByTheNextProvider()
        {
            _Answers.Enqueue((500, ""));
            var provider = NewProvider();

            Assert.True(provider.Queue(NewFileEvent()));
            Assert.Equal(2, Backups());

            WaitFor(() => _Sent.Any(s => s.StartsWith("DO-PlaLogErr=StatusCode: 500")));
            Assert.Equal(2, Backups());

            NewProvider();

            WaitFor(() => Backups() == 0);
            Assert.Equal(0, Backups());
            Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("log line")), _Uploads.Last());
        }

        [Theory]
        [InlineData("QuotaDailyLimitExceeded", 2)]
        [InlineData("QuotaMaxFileSizeExceeded", 0)]
        public void QuotaRefusalKeepsTheBackupForALaterRetryUnlessTheFileIsTooBig(string code, int backups)
        {
            _Answers.Enqueue((403, $"{{\"ServicePolicyReturnStatusCode\":\"{code}\",\"ServicePolicyReturnStatusMessage\":\"refused\"}}"));
            var provider = NewProvider();

            provider.Queue(NewFileEvent());

            WaitFor(() => _Sent.Any(s => s.Contains(code)));
            Assert.Equal(backups, Backups());
        }

        [Fact]
        public void ProxyIsGivenUpAfterFiveFailedFixes()
        {
            var provider = NewProvider();
            PlatinumLogFileClient.UseProxy = true;
            var platinumEvent = new PlatinumEvent(NewFileEvent()) { BackupPath = Path.Combine(_Folder, "log.txt") };

            for (var i = 0; i < 6; i++)
            {
                Assert.True(PlatinumLogFileClient.UseProxy);
                _Answers.Enqueue((407, ""));
                provider.SendAsync(platinumEvent).Wait();
            }

            Assert.False(PlatinumLogFileClient.UseProxy);
            Assert.False(PlatinumClient.UseProxy);
        }
    }
}
