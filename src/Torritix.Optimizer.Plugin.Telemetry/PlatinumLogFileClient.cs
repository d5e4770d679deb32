using Torritix.Obviria.FrameworkCore.Net;
using Torritix.Obviria.Logger;
using Torritix.Pla.LogFile.Capture.SDK.Exceptions;
using Torritix.Pla.P1.Common.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace RalveZa.Plugin.Telemetry
{
    /// <summary>
    /// Facade for the Platinum log-file capture service: uploads text log files and folders with their metadata.
    /// </summary>
    internal static class PlatinumLogFileClient
    {
        /// <summary>
        /// Timeout value in seconds.
        /// </summary>
        private const int TIMEOUT_SECONDS = 60;

        /// <summary>
        /// Path of the upload API below the endpoint.
        /// </summary>
        private const string API_PATH = "api/LogFile";

        /// <summary>
        /// Logger instance.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PlatinumLogFileClient));

        /// <summary>
        /// Selects proxy.
        /// </summary>
        private static readonly Func<Uri, IWebProxy> _SelectProxy = Proxy.AutoSelect;

        /// <summary>
        /// Data needed for onboarding.
        /// </summary>
        private static Onboarding _Onboarding;

        /// <summary>
        /// Application version sent with each upload.
        /// </summary>
        private static string _ApplicationVersion;

        /// <summary>
        /// Proxy in use, null when it is not to be used.
        /// </summary>
        private static IWebProxy _Proxy;

        /// <summary>
        /// Client for the log-file service.
        /// </summary>
        private static HttpClient _Client;

        /// <summary>
        /// Gets or sets a value indicating whether it will use proxies.
        /// </summary>
        public static bool UseProxy { get; set; } = true;

        /// <summary>
        /// Initializes the log-file client.
        /// </summary>
        /// <param name="onboarding">Data needed for onboarding.</param>
        /// <param name="outputPath">Output directory path.</param>
        /// <param name="appVersion">Application version.</param>
        public static void Initialize(Onboarding onboarding, string outputPath, string appVersion)
        {
            _Onboarding = onboarding;
            _ApplicationVersion = appVersion;
            _Proxy = _SelectProxy(new Uri(onboarding.EndpointUrl));

            Restart();

            _Logger.Info("Log file client initialized.");
        }

        /// <summary>
        /// Resets client proxy based on update from Optimizer.
        /// </summary>
        public static void ResetLogFileClientProxy()
        {
            var endPoint = new Uri(_Onboarding.EndpointUrl);
            var proxy = UseProxy ? _SelectProxy(endPoint) : null;

            if (proxy == null && _Proxy == null)
            {
                return;
            }

            if (proxy != null && _Proxy != null && proxy.GetProxy(endPoint).Equals(_Proxy.GetProxy(endPoint)))
            {
                return;
            }

            _Proxy = proxy;

            Restart();

            _Logger.Info(UseProxy ? "Log file client uses the selected proxy." : "Log file client connects without proxy.");
        }

        /// <summary>
        /// Uploads one text log file.
        /// </summary>
        public static void UploadTextLogFile(string filePath, List<KeyValuePair<string, string>> metadata)
        {
            Upload(new[] { filePath }, metadata);
        }

        /// <summary>
        /// Uploads the files of a flat folder of text logs as one upload.
        /// </summary>
        public static void UploadTextLogFolder(string folderPath, List<KeyValuePair<string, string>> metadata)
        {
            Upload(Directory.GetFiles(folderPath), metadata);
        }

        /// <summary>
        /// Releases the client.
        /// </summary>
        public static void Dispose()
        {
            _Client?.Dispose();
            _Client = null;
        }

        /// <summary>
        /// Makes a new client for the current proxy.
        /// </summary>
        private static void Restart()
        {
            Dispose();

            _Client = new HttpClient(new HttpClientHandler { Proxy = _Proxy, UseProxy = _Proxy != null })
            {
                BaseAddress = new Uri(_Onboarding.EndpointUrl),
                Timeout = TimeSpan.FromSeconds(TIMEOUT_SECONDS),
            };
        }

        /// <summary>
        /// Posts the files with their metadata, signed with the API secret over the metadata and each file's SHA-256;
        /// a refusal or failure becomes the exception that tells the caller whether and when to retry.
        /// </summary>
        private static void Upload(IEnumerable<string> filePaths, List<KeyValuePair<string, string>> metadata)
        {
            var fields = new Dictionary<string, string>();
            metadata?.ForEach(m => fields[m.Key] = m.Value);
            fields["AppVersion"] = _ApplicationVersion;

            var signed = new NameValueCollection();
            fields.ToList().ForEach(f => signed.Add(f.Key, f.Value));
            var files = new JObject();
            using (var sha = SHA256.Create())
            {
                foreach (var filePath in filePaths)
                {
                    var content = File.ReadAllBytes(filePath);
                    files[Path.GetFileName(filePath)] = Convert.ToBase64String(content);
                    signed.Add("File:" + Path.GetFileName(filePath), BitConverter.ToString(sha.ComputeHash(content)).Replace("-", string.Empty));
                }
            }

            var body = new JObject { ["Metadata"] = JObject.FromObject(fields), ["Files"] = files };
            var request = new HttpRequestMessage(HttpMethod.Post, API_PATH)
            {
                Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json"),
            };
            request.Headers.Add("PlatinumAuthorizationKey", _Onboarding.ApiKey);
            request.Headers.Add("PlatinumHmac", HmacHelper.GenerateHmac(_Onboarding.ApiSecret, signed));

            HttpResponseMessage response;
            try
            {
                response = _Client.SendAsync(request).Result;
            }
            catch (AggregateException ex) when (ex.InnerException is HttpRequestException || ex.InnerException is OperationCanceledException)
            {
                if (_Proxy != null && !_Proxy.IsBypassed(_Client.BaseAddress))
                {
                    throw new ProxySettingException($"Proxy {_Proxy.GetProxy(_Client.BaseAddress)}: {ex.InnerException.Message}");
                }

                throw new LogFileClientException("Unreachable", ex.InnerException.Message, ex.InnerException);
            }

            using (response)
            {
                if (response.IsSuccessStatusCode)
                {
                    _Logger.Info($"Uploaded {string.Join(", ", files.Properties().Select(p => p.Name))}.");
                    return;
                }

                var text = response.Content.ReadAsStringAsync().Result;
                switch (response.StatusCode)
                {
                    case HttpStatusCode.ProxyAuthenticationRequired:
                        throw new ProxySettingException($"{(int)response.StatusCode}:{response.ReasonPhrase}");
                    case HttpStatusCode.Forbidden:
                        var policy = JObject.Parse(text);
                        var code = (string)policy["ServicePolicyReturnStatusCode"];
                        var message = (string)policy["ServicePolicyReturnStatusMessage"];
                        throw code.StartsWith("Quota") ? new QuotaManagementException(code, message) : new ServicePolicyException(code, message);
                    default:
                        throw new LogFileClientException(((int)response.StatusCode).ToString(), response.ReasonPhrase);
                }
            }
        }
    }
}
