// Stands in for SharpBITS.Base.BitsJob: a download job that Resume() runs over HTTP(S) on a background task
// into a temporary file beside the target, and that Complete() hands over under the target's name.
// States as BITS reports them: Suspended, Queued, Connecting, Transferring, Transferred; a failure to reach the server
// is a TransientError retried after MinimumRetryDelay seconds until NoProgressTimeout seconds pass without progress
// (0: at once), then an Error, as is an answer of the server that refuses the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace SharpBits.Base
{
    public class BitsJob : IDisposable
    {
        private readonly BitsManager _Manager;
        private readonly BitsFiles _Files = new BitsFiles();
        private readonly List<BitsCredentials> _Credentials = new List<BitsCredentials>();
        private CancellationTokenSource _Cancellation;

        internal BitsJob(BitsManager manager, string displayName)
        {
            _Manager = manager;
            DisplayName = displayName;
        }

        public Guid JobId { get; } = Guid.NewGuid();

        public string DisplayName { get; }

        public JobState State { get; private set; } = JobState.Suspended;

        public JobPriority Priority { get; set; } = JobPriority.Normal;

        public string CustomHeaders { get; set; }

        public uint MinimumRetryDelay { get; set; } = 600;

        public uint NoProgressTimeout { get; set; } = 1209600;

        public ProxySettings ProxySettings { get; set; } = new ProxySettings(ProxyUsage.Preconfig, null, null);

        public JobProgress Progress { get; } = new JobProgress();

        internal BitsError Error { get; private set; }

        public void AddFile(string remoteName, string localName)
        {
            _Files.Add(new BitsFile(remoteName, localName));
        }

        public BitsFiles EnumFiles()
        {
            return _Files;
        }

        public void AddCredentials(BitsCredentials credentials)
        {
            _Credentials.Add(credentials);
        }

        public void Resume()
        {
            if (State != JobState.Suspended)
            {
                return;
            }
            _Cancellation = new CancellationTokenSource();
            SetState(JobState.Queued);
            var token = _Cancellation.Token;
            Task.Run(() => Transfer(token));
        }

        public void Complete()
        {
            foreach (var file in _Files)
            {
                File.Delete(file.LocalName);
                File.Move(TemporaryName(file), file.LocalName);
            }
            SetState(JobState.Acknowledged);
        }

        public void Cancel()
        {
            _Cancellation?.Cancel();
            foreach (var file in _Files)
            {
                File.Delete(TemporaryName(file));
            }
            SetState(JobState.Cancelled);
        }

        public void Dispose()
        {
        }

        private void Transfer(CancellationToken token)
        {
            var lastProgress = DateTime.UtcNow;
            while (!token.IsCancellationRequested)
            {
                try
                {
                    SetState(JobState.Connecting);
                    Progress.BytesTotal = 0;
                    Progress.BytesTransferred = 0;
                    foreach (var file in _Files)
                    {
                        var request = (HttpWebRequest)WebRequest.Create(file.RemoteName);
                        SetUp(request);
                        using (var response = request.GetResponse())
                        using (var source = response.GetResponseStream())
                        using (var target = File.Create(TemporaryName(file)))
                        {
                            Progress.BytesTotal += (ulong)Math.Max(0, response.ContentLength);
                            SetState(JobState.Transferring);
                            var buffer = new byte[81920];
                            int count;
                            while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                token.ThrowIfCancellationRequested();
                                target.Write(buffer, 0, count);
                                Progress.BytesTransferred += (ulong)count;
                                lastProgress = DateTime.UtcNow;
                            }
                        }
                    }
                    SetState(JobState.Transferred);
                    return;
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (WebException ex) when (ex.Response == null && DateTime.UtcNow - lastProgress < TimeSpan.FromSeconds(NoProgressTimeout))
                {
                    if (!token.IsCancellationRequested)
                    {
                        Error = new BitsError(ex.Message, ex.HResult);
                        SetState(JobState.TransientError);
                        token.WaitHandle.WaitOne(TimeSpan.FromSeconds(MinimumRetryDelay));
                    }
                }
                catch (Exception ex)
                {
                    if (!token.IsCancellationRequested)
                    {
                        Error = new BitsError(ex.Message, ex.HResult);
                        SetState(JobState.Error);
                    }
                    return;
                }
            }
        }

        private void SetUp(HttpWebRequest request)
        {
            foreach (var line in (CustomHeaders ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = line.IndexOf(':');
                var name = line.Substring(0, separator).Trim();
                var value = line.Substring(separator + 1).Trim();
                if (name.Equals("User-Agent", StringComparison.OrdinalIgnoreCase))
                {
                    request.UserAgent = value;
                }
                else
                {
                    request.Headers[name] = value;
                }
            }

            switch (ProxySettings.ProxyUsage)
            {
                case ProxyUsage.NoProxy:
                    request.Proxy = null;
                    break;
                case ProxyUsage.Override:
                    request.Proxy = new WebProxy(ProxySettings.ProxyList);
                    break;
            }

            foreach (var credentials in _Credentials)
            {
                if (credentials.UserName == null)
                {
                    continue;
                }
                var networkCredential = new NetworkCredential(credentials.UserName, credentials.Password);
                if (credentials.AuthenticationTarget == AuthenticationTarget.Server)
                {
                    request.Credentials = networkCredential;
                }
                else if (request.Proxy != null)
                {
                    request.Proxy.Credentials = networkCredential;
                }
            }
        }

        private void SetState(JobState state)
        {
            State = state;

            // BITS calls back on its own threads, after the call that changed the job has returned.
            ThreadPool.QueueUserWorkItem(_ => _Manager.Changed(this, state));
        }

        private static string TemporaryName(BitsFile file)
        {
            return file.LocalName + ".bits.tmp";
        }
    }
}
