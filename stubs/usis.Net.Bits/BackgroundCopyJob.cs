// Stands in for usis.Net.Bits.BackgroundCopyJob (a BITS download job). The transfer is really done over HTTP(S)
// with HttpWebRequest on a worker thread, into a temporary file per file that Complete() renames to its local
// name, as BITS keeps files hidden until the job is completed. Redirects are refused when the job's security
// options say RedirectPolicyDisallow. On this machine a file's signature is a detached FILE.p7s beside it (see the
// trust provider's stand-in), where on Windows it travels inside the file: so each file's REMOTE.p7s, when the
// site has one, is transferred with it to LOCAL.p7s.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace usis.Net.Bits
{
    public sealed class BackgroundCopyJob
    {
        private const string _Partial = ".bits";

        private readonly object _Lock = new object();

        private readonly List<BackgroundCopyFileInfo> _Files = new List<BackgroundCopyFileInfo>();

        private EventHandler _Transferred;

        private EventHandler _Failed;

        private BackgroundCopyError _Error;

        private readonly Dictionary<BackgroundCopyJobCredentialScheme, NetworkCredential> _ServerCredentials = new Dictionary<BackgroundCopyJobCredentialScheme, NetworkCredential>();

        internal BackgroundCopyJob(string displayName)
        {
            DisplayName = displayName;
        }

        public Guid Id { get; } = Guid.NewGuid();

        public string DisplayName { get; }

        public BackgroundCopyJobState State { get; private set; } = BackgroundCopyJobState.Suspended;

        public BackgroundCopyJobHttpOptions HttpOptions { get; } = new BackgroundCopyJobHttpOptions();

        /// <summary>
        /// Raised when all files are transferred; a handler added after that is called at once, as BITS does.
        /// </summary>
        public event EventHandler Transferred
        {
            add => Subscribe(ref _Transferred, value, BackgroundCopyJobState.Transferred);
            remove { lock (_Lock) _Transferred -= value; }
        }

        public event EventHandler Failed
        {
            add => Subscribe(ref _Failed, value, BackgroundCopyJobState.Error);
            remove { lock (_Lock) _Failed -= value; }
        }

        public void AddFiles(BackgroundCopyFileInfo[] files)
        {
            lock (_Lock)
            {
                _Files.AddRange(files);
            }
        }

        /// <summary>
        /// As BITS: the credential (user name DOMAIN\user or user) is offered to the server for its scheme on each request.
        /// </summary>
        public void SetCredentials(BackgroundCopyJobCredentialTarget target, BackgroundCopyJobCredentialScheme scheme, string userName, string password)
        {
            int slash = userName.IndexOf('\\');
            lock (_Lock)
            {
                _ServerCredentials[scheme] = new NetworkCredential(userName.Substring(slash + 1), password, slash < 0 ? string.Empty : userName.Substring(0, slash));
            }
        }

        public void Resume()
        {
            lock (_Lock)
            {
                if (State != BackgroundCopyJobState.Suspended && State != BackgroundCopyJobState.Error)
                {
                    return;
                }
                State = BackgroundCopyJobState.Queued;
            }
            Task.Run(() => Transfer());
        }

        public void Complete()
        {
            lock (_Lock)
            {
                foreach (var file in _Files)
                {
                    Commit(file.LocalName);
                    Commit(file.LocalName + ".p7s");
                }
                State = BackgroundCopyJobState.Acknowledged;
            }
        }

        public void Cancel()
        {
            lock (_Lock)
            {
                foreach (var file in _Files)
                {
                    File.Delete(file.LocalName + _Partial);
                    File.Delete(file.LocalName + ".p7s" + _Partial);
                }
                State = BackgroundCopyJobState.Cancelled;
            }
        }

        public BackgroundCopyError GetErrorInfo()
        {
            lock (_Lock)
            {
                return _Error;
            }
        }

        private void Transfer()
        {
            EventHandler handlers;
            try
            {
                State = BackgroundCopyJobState.Connecting;
                foreach (var file in _Files.ToArray())
                {
                    Fetch(file.RemoteName, file.LocalName + _Partial, true);
                    Fetch(file.RemoteName + ".p7s", file.LocalName + ".p7s" + _Partial, false);
                }
                lock (_Lock)
                {
                    if (State == BackgroundCopyJobState.Cancelled)
                    {
                        return;
                    }
                    State = BackgroundCopyJobState.Transferred;
                    handlers = _Transferred;
                }
            }
            catch (Exception ex)
            {
                var response = (ex as WebException)?.Response as HttpWebResponse;
                lock (_Lock)
                {
                    // BG_E_HTTP_ERROR_xxx is 0x80190000 + the HTTP status
                    _Error = new BackgroundCopyError(response != null ? unchecked((int)0x80190000) + (int)response.StatusCode : ex.HResult, ex.Message);
                    State = BackgroundCopyJobState.Error;
                    handlers = _Failed;
                }
            }
            handlers?.Invoke(this, EventArgs.Empty);
        }

        private void Fetch(string url, string path, bool required)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.AllowAutoRedirect = (HttpOptions.SecurityOptions & BackgroundCopyJobHttpSecurityOptions.RedirectPolicyDisallow) == 0;
            var credentials = new CredentialCache();
            lock (_Lock)
            {
                foreach (var credential in _ServerCredentials)
                {
                    credentials.Add(request.RequestUri, credential.Key.ToString(), credential.Value);
                }
            }
            request.Credentials = credentials;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if ((int)response.StatusCode >= 300)
                    {
                        throw new WebException("The server answered " + (int)response.StatusCode, null, WebExceptionStatus.ProtocolError, response);
                    }
                    State = BackgroundCopyJobState.Transferring;
                    using (var body = response.GetResponseStream())
                    using (var file = File.Create(path))
                    {
                        body.CopyTo(file);
                    }
                }
            }
            catch (WebException ex) when (!required && (ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
            }
        }

        private static void Commit(string path)
        {
            if (File.Exists(path + _Partial))
            {
                File.Delete(path);
                File.Move(path + _Partial, path);
            }
        }

        private void Subscribe(ref EventHandler handlers, EventHandler handler, BackgroundCopyJobState reached)
        {
            lock (_Lock)
            {
                if (State != reached)
                {
                    handlers += handler;
                    return;
                }
            }
            Task.Run(() => handler(this, EventArgs.Empty));
        }
    }
}
