/*
 * Collects queued event files into batches and delivers them to an Event Hub. It also covers the
 * supporting steps: building and caching a device profile, fetching a signed, priority-ordered
 * list of hub endpoints from a web service, writing new events to dated files, and rebuilding a
 * single message in memory. SendBatchEvents drives the main path. It checks for queued files and
 * any unexpired shutdown policy, loads or builds the profile, and reuses a cached endpoint or
 * fetches one through GetEventHubEndpoint, GetEndPointInfo and EndPointInfoGet. It then moves
 * files into a working folder, decrypts and enriches each one, and tries each transport in turn
 * through SendEventViaHttp or SendEventViaAMQP. Every member is static and no mutable fields are
 * shared; the AMQP factory, client and sender pass between methods by reference, and persistent
 * state lives on disk in a per-key subfolder holding settings, endpoint and error-profile files
 * beside the queued events.
 */
using Torritix.Pla.P1.Common;
using Torritix.Pla.P1.Common.Dto;
using Torritix.Pla.P1.Common.Security;
using Torritix.Pla.P1.MessageClient.Exceptions;
using Microsoft.ServiceBus;
using Microsoft.ServiceBus.Messaging;
using Newtonsoft.Json;
using Quartz;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Torritix.Pla.P1.MessageClient
{
    /// <summary>
    /// This is a client library to help sending event messages to event hub.
    /// </summary>
    internal class MessageHelper
    {
        #region private fields

        // build constant fields
        private const char Data_Seperator = '|';

        /// <summary>
        /// Extension given to every event file QueueEvent writes; the stored name is the hour and
        /// minute followed by the event's EUID value and this suffix.
        /// </summary>
        private const string Text_File_Extention = ".txt";

        /// <summary>
        /// Key used both as an HTTP request header and as an event property to record which
        /// transport carried an event; the two constants below are its values and are also the
        /// names matched, upper-cased, against the endpoint's ProtocolOrder.
        /// </summary>
        private const string EVENT_SENDING_PROTOCOL_KEY = "PROTO";
        private const string AMQP_PROTOCOL = "AMQP";
        private const string HTTP_PROTOCOL = "HTTPS";
        /// <summary>
        /// Byte ceiling for one serialized event and for the running total of a batch; with
        /// 100000-byte events two fit (200000) and the third would bring the sum to 300000, so it
        /// goes back to the queue for a later pass. SendEvent applies the same ceiling to a single
        /// raw message.
        /// </summary>
        private const int BATCH_MEMORY_SIZE = 256000;

        private const string AUTHORIZATION_HEADER = "Authorization";
        /// <summary>
        /// Keys of each entry in the JSON array SendEventViaHttp posts: the event text goes under
        /// Body and a property map under UserProperties, which carries the PROTO value and the
        /// FLAG/QUARTZ pair defined alongside.
        /// </summary>
        private const string HTTP_EVENT_BATCH_BODY_TAG = "Body";
        private const string AMQP_FAILURE_TAG = "FLAG";
        private const string AMQP_FAILURE_TAG_VALUE = "QUARTZ";
        private const string HTTP_EVENT_USER_PROPERTY_TAG = "UserProperties";
        private const string HTTP_BATCH_SEND_CONTENT_TYPE = "application/vnd.microsoft.servicebus.json";

        /// <summary>
        /// Seconds SendEventViaHttp waits after each failed upload; with three attempts a batch
        /// that fails every time waits 45 seconds in total.
        /// </summary>
        private const int EVENTHUB_WEBCLIENT_RETRY_INERVAL = 15;

        #endregion private fields

        #region private methods

        /// <summary>
        /// Builds the client for the endpoint web service. It starts from MakeHttpClient's proxy
        /// choice, adds the API key and the caller's HMAC as default headers so every request
        /// carries them, sets the base address that EndPointInfoGet's relative API path resolves
        /// against, and asks for JSON responses.
        /// </summary>
        private static HttpClient MakeEndpointClient(string webSvcEndPoint, string apiKey, string hmac, int timeOut, ProxySettings proxySetting)
            {
            HttpClient httpClient = MakeHttpClient(webSvcEndPoint, proxySetting);

            httpClient.DefaultRequestHeaders.Add("PlatinumAuthorizationKey", apiKey);
            httpClient.DefaultRequestHeaders.Add("PlatinumHmac", hmac);
            httpClient.BaseAddress = new Uri(webSvcEndPoint);
            // The configured timeout is in whole seconds; a value of 30 gives each request a
            // 30-second limit.
            TimeSpan span = new TimeSpan(0, 0, timeOut);
            httpClient.Timeout = span;
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return httpClient;
        }

        /// <summary>
        /// Builds the client for a single HTTP post to the hub; the endpoint token is added as the
        /// Authorization header without validation, so its text is sent exactly as stored, and a
        /// PROTO header names HTTPS as the transport.
        /// </summary>
        private static HttpClient MakeEventHubClient(string eventHubUri, EndPointInfo endpoint, int timeOut, ProxySettings proxySetting)
        {
            HttpClient client = MakeHttpClient(eventHubUri, proxySetting);
            TimeSpan span = new TimeSpan(0, 0, timeOut);
            client.Timeout = span;
            client.DefaultRequestHeaders.TryAddWithoutValidation(AUTHORIZATION_HEADER, endpoint.Token);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            client.DefaultRequestHeaders.Add(EVENT_SENDING_PROTOCOL_KEY, HTTP_PROTOCOL);
            return client;
        }

        /// <summary>
        /// Chooses the proxy for an HttpClient in three cases. With no settings, the system proxy
        /// for the target URI is used with the current user's default credentials; with a ready
        /// Proxy object, that object is used. Otherwise the URI, user name, password and domain
        /// form a new WebProxy, and because ValidateProxy either throws ProxySettingException or
        /// returns true, that last branch never leaves the client null.
        /// </summary>
        private static HttpClient MakeHttpClient(string requestUri, ProxySettings proxySetting)
        {
            HttpClient httpClient = null;

            // The no-settings case and the explicit-proxy case share a WebRequestHandler; settings
            // that only describe a proxy URI and credentials fall through to the else branch.
            if (proxySetting == null || (proxySetting?.Proxy != null))
                {
                WebRequestHandler webRequestHandler = new WebRequestHandler();

                if (proxySetting?.Proxy == null)
                    {
                    // WebRequest.Create only builds a request object here to read the system proxy
                    // that applies to this URI; nothing is sent.
                    var defaultProxy = WebRequest.Create(requestUri).Proxy;
                    defaultProxy.Credentials = CredentialCache.DefaultCredentials;
                    webRequestHandler.Proxy = defaultProxy;
                    }
                else
                    {
                    webRequestHandler.Proxy = proxySetting.Proxy;
                    }

                httpClient = new HttpClient(webRequestHandler);
                }
            else if (ValidateProxy(proxySetting))
                {
                WebProxy webProxy = null;
                string proxyServer = string.Format("{0}:{1}", proxySetting.ProxyUri.ToString(), proxySetting.ProxyUri.Port);

                NetworkCredential networkCredential = new NetworkCredential(proxySetting.Username, proxySetting.Password, proxySetting.Domain);

                webProxy = new WebProxy(proxyServer, false)
                {
                    UseDefaultCredentials = false,
                    Credentials = networkCredential
                };

                // The handler is told not to use the logged-on user's default credentials, so only
                // the credentials attached to the WebProxy are available for the proxy.
                httpClient = new HttpClient(new HttpClientHandler()
                {
                    Proxy = webProxy,
                    PreAuthenticate = false,
                    UseDefaultCredentials = false
                });
                }

            return httpClient;
        }

        /// <summary>
        /// Posts the signed endpoint request and returns the raw response body, turning each
        /// non-success status into a specific exception. A 403 carrying a shutdown or disabled
        /// status code saves an error profile and throws ServiceDisabledException, and a 403 whose
        /// body deserializes to null throws ServicePolicyException. A 503 throws WebException, a
        /// 407 throws ProxySettingException, and any other failure, including a 403 with another
        /// status code, throws a receive-failure WebException. A successful call removes any stored
        /// error profile.
        /// </summary>
        private static string EndPointInfoGet(EndPointInfoRequest endPointRequest, MessageClientConfiguration configuration)
        {
            string apiPath = SettingHelper.GetApiPath();
            string response = null;
            ShutdownPolicy shutdownPolicy = null;

            // HMAC over the request's name/value pairs, keyed by the configured secret;
            // MakeEndpointClient sends it as a default header together with the API key.
            string hmac = HmacHelper.GenerateHmac(configuration.SecretKey, endPointRequest.ToNameValueCollection());
            // A new client is built and disposed for each call, so proxy settings and headers are
            // always taken from the current configuration.
            using (HttpClient webClient = MakeEndpointClient(configuration.WebSvcEndPoint, configuration.ApiKey, hmac, configuration.Timeout, configuration.UserProxy))
            {
                try
                    {
                    // Both the post and the body read block on .Result, so the body is already in
                    // hand when status codes are examined.
                    var httpResponseMessage = webClient.PostAsJsonAsync<EndPointInfoRequest>(apiPath, endPointRequest).Result;
                    response = httpResponseMessage.Content.ReadAsStringAsync().Result;

                    if (httpResponseMessage.IsSuccessStatusCode == false)
                        {
                        response = httpResponseMessage.Content.ReadAsStringAsync().Result;
                        Trace.TraceError("{0} ({1}) {2}", (int)httpResponseMessage.StatusCode, httpResponseMessage.ReasonPhrase, response);

                        if (httpResponseMessage.StatusCode == HttpStatusCode.Forbidden)
                            {
                            response = httpResponseMessage.Content.ReadAsStringAsync().Result;
                            shutdownPolicy = JsonConvert.DeserializeObject<ShutdownPolicy>(response);

                            if (shutdownPolicy == null)
                                throw new ServicePolicyException(httpResponseMessage.StatusCode.ToString(), httpResponseMessage.ReasonPhrase);

                            // The shutdown window is stamped locally: with ShutdownDurationInDays
                            // of 3, the saved policy expires three days after this moment.
                            if (shutdownPolicy != null && (shutdownPolicy.ServiceStatusCode == ((int)TransactionCodes.ServiceTemporarilyShutdown).ToString() || shutdownPolicy.ServiceStatusCode == ((int)TransactionCodes.ServiceDisabled).ToString()))
                                {
                                shutdownPolicy.CreatedUtc = DateTime.UtcNow;
                                shutdownPolicy.ExpiresUtc = DateTime.UtcNow.AddDays(shutdownPolicy.ShutdownDurationInDays);

                                FileHelper.SaveErrorProfile(configuration.FolderPath, configuration.ApiKey, shutdownPolicy);
                                throw new ServiceDisabledException(shutdownPolicy.ServiceStatusCode, shutdownPolicy.ServiceStatusMessage);
                                }
                            }
                        else if (httpResponseMessage.StatusCode == HttpStatusCode.ServiceUnavailable)
                            {
                            throw new WebException(string.Format("Status code :{0} Reason : {1}", (((int)httpResponseMessage.StatusCode)), httpResponseMessage.ReasonPhrase));
                            }

                        // Reached for any non-success status not thrown above; only 407 is turned
                        // into a proxy-settings error.
                        if (httpResponseMessage.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                            {
                            throw new ProxySettingException($"{(int)httpResponseMessage.StatusCode}:{httpResponseMessage.ReasonPhrase}");
                            }

                        throw new WebException(httpResponseMessage.ReasonPhrase, WebExceptionStatus.ReceiveFailure);
                        }

                    FileHelper.RemoveErrorProfile(configuration.FolderPath, configuration.ApiKey);
                    }
                catch (ProxySettingException)
                    {
                    throw;
                    }
                catch (Exception ex)
                    {
                    // Any other failure, including the exceptions thrown inside the try, is first
                    // handed to InternetProxyExceptionHandler with the user proxy settings; if
                    // that call returns, the original exception is rethrown.
                    InternetProxyExceptionHandler.CheckForAndThrowProxySettingsException(configuration.UserProxy, ex);
                    throw;
                    }
                }
            return response;
        }
        #endregion private methods

        #region internal methods

        /// <summary>
        /// Builds a fresh device profile, stamps it with the current UTC time in the millisecond
        /// format RefreshDeviceProfile later parses, and saves it to the given settings file. No
        /// exception escapes: WMI failures and other errors are only logged, so the result is null
        /// when building failed, or the built but unsaved profile when only the save failed.
        /// </summary>
        internal static Profile BuildAndSaveProfile(string path)
        {
            // Holds the name of the current step so a logged failure shows where it happened; the
            // other methods here use the same pattern.
            var baseStep = string.Empty;
            Profile profile = null;

            try
                {
                // build device profile
                baseStep = "Build valid device profile";
                DeviceProfile device = DeviceProfileHelper.GetProfile();

                // build settings file
                baseStep = "Build Settings";
                profile = new Profile()
                    {
                    Device = device,
                    lastSavedDateTime = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff")
                    };

                // save settings file
                baseStep = "Save Settings File";
                FileHelper.SaveSettings(profile, path);
                }
            catch (WmiException wmiEx)
                {
                // Writing WMI query error into log file.
                // Collect WMI error message to have relevant information.
                Trace.TraceError("Building Device Profile: WMI exception - " + wmiEx);
                // This exception is being ignored to skip the service.
                }
            catch (Exception ex)
                {
                // collect all exception message
                Trace.TraceError("Building Device Profile:{0}|{1}", baseStep, ex);
                }

            return profile;
        }

        /// <summary>
        /// Reads the device application id from the key's application file, whose path is the
        /// resolved root folder, the key's subfolder, and the key itself followed by the
        /// application extension.
        /// </summary>
        internal static Guid GetDeviceApplicationId(string apiKey, string folderPath)
        {
            Guid deviceApplicationId = Guid.Empty;
            string path = SettingHelper.GetFolderPath(folderPath);
            return FileHelper.GetDeviceApplicationIdFromFile(path + Path.DirectorySeparatorChar + SettingHelper.GetSubFolderName(apiKey) + Path.DirectorySeparatorChar + apiKey + SettingHelper.GetApplicationFileExtention());
        }

        /// <summary>
        /// Requests the hub endpoints for this device and geography and returns them sorted by
        /// ascending Priority. Proxy, policy and web exceptions are logged and rethrown for the
        /// caller to act on; any other failure, such as unparsable JSON, is only logged and the
        /// method returns null.
        /// </summary>
        internal static List<EndPointInfo> GetEndPointInfo(MessageClientConfiguration configuration, string deviceId, string geoId)
        {
            var baseStep = string.Empty;
            List<EndPointInfo> endPointInfoJsonDeserializedList = null;

            try
                {
                baseStep = "Create Request Data()";
                // Entropy is a new random string on each call, so two requests for the same device
                // and geography never carry identical fields.
                EndPointInfoRequest request = new EndPointInfoRequest()
                    {
                    Entropy = HmacHelper.MakeRandomString(),
                    SerialNumber = deviceId,
                    GeoID = geoId
                    };

                Trace.TraceInformation("EndPointInfoRequest: {0}", request);

                // get hmac / signature
                baseStep = "Compute Hmac()";
                string hmac = HmacHelper.GenerateHmac(configuration.SecretKey, request.ToNameValueCollection());
                Trace.TraceInformation("HMAC: {0}", hmac);

                // get API uri
                baseStep = "EndPointInfoGet(" + configuration.ApiKey + ")";
                // EndPointInfoGet signs the request again itself, posts it and raises the
                // status-specific exceptions caught below.
                string jsonString = EndPointInfoGet(request, configuration);

                // parse the json data
                baseStep = "Parse Json";
                // A body of JSON null deserializes to null, after which Sort throws
                // NullReferenceException; the general catch logs it and the method returns null.
                endPointInfoJsonDeserializedList = JsonConvert.DeserializeObject<List<EndPointInfo>>(jsonString);

                // sort the end points based on priority
                baseStep = "Sort based on priority";
                // Priority 1 sorts before priority 2, so GetEventHubEndpoint's FirstOrDefault
                // picks the lowest number; List.Sort is not stable, so entries with equal priority
                // may come out in either order.
                endPointInfoJsonDeserializedList.Sort(
                    delegate(EndPointInfo a, EndPointInfo b)
                        {
                            return a.Priority.CompareTo(b.Priority);
                        }
                );
                }
            catch (ProxySettingException proxyEx)
                {
                Trace.TraceError("{0} - {1}", baseStep, proxyEx.ToString());
                throw;
                }
            catch (ServicePolicyException servicePolicyEx)
                {
                Trace.TraceError("{0} - {1}", baseStep, servicePolicyEx.ToString());
                throw;
                }
            catch (WebException webEx)
                {
                Trace.TraceError("{0} - {1}", baseStep, webEx.ToString());
                throw;
                }
            catch (Exception ex)
                {
                Trace.TraceError("{0} - {1}", baseStep, ex.ToString());
                }

            return endPointInfoJsonDeserializedList;
        }

        /// <summary>
        /// Flattens device, OS and application details into short-named fields that are merged into
        /// each outgoing event by JsonAddUpdate. The schema version comes from settings rather than
        /// from either profile, and both profiles and the device's OsProfile must be non-null
        /// because each is dereferenced.
        /// </summary>
        internal static List<JsonFieldItem> GetProfilesJsonList(DeviceProfile deviceProfile, ApplicationProfile applicationProfile)
        {
            var jsonFields = new List<JsonFieldItem>();

            MessageTransformer.FieldsUpdate(jsonFields, "ST", deviceProfile.ServiceTag, false, true);
            MessageTransformer.FieldsUpdate(jsonFields, "SN", deviceProfile.SerialNumber, false, true);
            MessageTransformer.FieldsUpdate(jsonFields, "MFR", deviceProfile.Manufacturer, false, true);
            MessageTransformer.FieldsUpdate(jsonFields, "PN", deviceProfile.Model, false, true);
            MessageTransformer.FieldsUpdate(jsonFields, "OSVer", deviceProfile.OsProfile.OsVersion, false, true);
            MessageTransformer.FieldsUpdate(jsonFields, "OSSku", deviceProfile.OsProfile.OSSKU, false, true);
            MessageTransformer.FieldsUpdate(jsonFields, "LC", deviceProfile.OsProfile.OsLanguage, false, true);
            MessageTransformer.FieldsUpdate(jsonFields, "GeoId", deviceProfile.OsProfile.GeoId, false, true);
            MessageTransformer.FieldsUpdate(jsonFields, "OCD", deviceProfile.OsProfile.OobeDate, false, true);

            MessageTransformer.FieldsUpdate(jsonFields, "AppKey", applicationProfile.ApplicationKey, false, true);
            MessageTransformer.FieldsUpdate(jsonFields, "DAID", applicationProfile.DeviceApplicationId.ToString(), false, true);
            MessageTransformer.FieldsUpdate(jsonFields, "AppVersion", applicationProfile.ApplicationVersion, false, true);
            MessageTransformer.FieldsUpdate(jsonFields, "SV", SettingHelper.GetSchemaVersion(), false, true);

            return jsonFields;
        }

        /// <summary>
        /// Accepts only settings whose ProxyUri has non-blank text and throws ProxySettingException
        /// otherwise, so it never returns false.
        /// </summary>
        private static bool ValidateProxy(ProxySettings proxy)
        {
            if (proxy == null || string.IsNullOrEmpty(proxy.ProxyUri?.ToString()) || string.IsNullOrWhiteSpace(proxy.ProxyUri?.ToString()))
                {
                throw new ProxySettingException("Invalid proxy configuration.");
                }

            return true;
        }

        /// <summary>
        /// Writes one event to disk for later batching, in a folder named by today's UTC date under
        /// the key's subfolder. The file name joins the 12-hour hour and minute with the event's
        /// EUID, so an event at 14:05 UTC with EUID abc is stored as 0205abc.txt. Folder path
        /// errors are logged and rethrown; any other failure is only logged.
        /// </summary>
        internal static void QueueEvent(string eventJson, string apiKey, string path)
        {
            var baseStep = string.Empty;
            try
                {
                baseStep = "Get Root FolderPath";
                string subFolderPath = SettingHelper.GetFolderPath(path) + Path.DirectorySeparatorChar + SettingHelper.GetSubFolderName(apiKey);

                baseStep = "Get Event unique ID";
                string eventId = MessageTransformer.ValueFromFields(MessageTransformer.MessageToFields(eventJson), "EUID");

                baseStep = "Get current date time in UTC";
                DateTime utcNow = DateTime.UtcNow;

                baseStep = "Build file name and folder path";
                string filePath = subFolderPath +
                                  Path.DirectorySeparatorChar +
                                  utcNow.Date.ToString(FileHelper.Date_Folder_Format) +
                                  Path.DirectorySeparatorChar +
                                  utcNow.ToString("hhmm") +
                                  eventId +
                                  Text_File_Extention;

                baseStep = "Save message file";
                // VerifyAndSaveFile receives the subfolder and the configured maximum number of
                // stored messages along with the target path and content.
                FileHelper.VerifyAndSaveFile(subFolderPath, SettingHelper.GetMaxStoredMessages(), filePath, eventJson);
                }
            catch (FolderPathException ex)
                {
                // Invalid folder path
                Trace.TraceError("Queue Event:{0}|{1}", baseStep, ex);
                throw;
                }
            catch (Exception ex)
                {
                Trace.TraceError("Queue Event:{0}|{1}", baseStep, ex);
                }
        }

        /// <summary>
        /// Gets eventhub endpoint from server
        /// </summary>
        internal static EndPointInfo GetEventHubEndpoint(MessageClientConfiguration configuration, Profile profile)
        {
            // Returns the first entry of the priority-sorted list, or null when the list is empty.
            // If GetEndPointInfo returns null, FirstOrDefault throws ArgumentNullException; that
            // and every other exception gets the offline marker in its Data before being rethrown,
            // and SendBatchEvents' outer catch uses the marker to rethrow instead of swallowing.
            var baseStep = string.Empty;
            try
                {
                baseStep = "Get endpoints";
                var endpointList = GetEndPointInfo(configuration, profile.Device.SerialNumber, profile.Device.OsProfile.GeoId);
                baseStep = "Choose the sorted high priority endpoint";
                return endpointList.FirstOrDefault();
                }
            catch (Exception ex)
                {
                // Mark the exception as offline
                ex.Data.Add(SettingHelper.GetOfflineExceptionName(), true);
                Trace.TraceError("Get Event Hub Endpoint:{0}|{1}", baseStep, ex);
                throw;
                }
        }

        /// <summary>
        /// Builds a shared-access-signature connection string from the endpoint's namespace, hub
        /// name, publisher and token and creates a sender bound to that publisher; failures are
        /// logged with their step and rethrown.
        /// </summary>
        private static EventHubSender GetEventHubSender(EndPointInfo endpoint)
        {
            var baseStep = string.Empty;
            try
                {
                baseStep = "ServiceBusConnectionStringBuilder.CreateUsingSharedAccessSignature()";
                string connectionString = ServiceBusConnectionStringBuilder.CreateUsingSharedAccessSignature(
                    new Uri(endpoint.NamespaceUrl), endpoint.EventHubName, endpoint.Publisher, endpoint.Token);

                baseStep = "EventHubClient.CreateFromConnectionString()";
                return EventHubSender.CreateFromConnectionString(connectionString);
                }
            catch (Exception ex)
                {
                Trace.TraceError("Get Event Hub client:{0}|{1}", baseStep, ex);
                throw;
                }
        }

        /// <summary>
        /// Creates an AMQP messaging factory for the endpoint's namespace, authenticating with the
        /// endpoint token as a shared access signature; SendEventViaAMQP builds the hub client and
        /// sender from it.
        /// </summary>
        private static MessagingFactory GetMessagingFactory(EndPointInfo endpoint)
        {
            var baseStep = "Cerating Event hub message factory using SAS token.";
            try
                {
                MessagingFactorySettings settings = new MessagingFactorySettings()
                    {
                    TransportType = Microsoft.ServiceBus.Messaging.TransportType.Amqp,
                    TokenProvider = TokenProvider.CreateSharedAccessSignatureTokenProvider(endpoint.Token)
                    };

                return MessagingFactory.Create(endpoint.NamespaceUrl, settings);
                }
            catch (Exception ex)
                {
                Trace.TraceError("Get Event Hub client:{0}|{1}", baseStep, ex);
                throw;
                }
        }

        /// <summary>
        /// Sends queued event files in batches, one pass per loop iteration, while
        /// IsMessagesAvailableToSend reports work and the retry count allows. Each file is moved
        /// into a working folder before it is read. On success the sent files are deleted; when
        /// every transport fails, the working folder's files are moved back and the folder is
        /// removed; unreadable or oversized files are deleted after the send step. Offline-marked,
        /// proxy, policy, web and file-access exceptions reach the caller, while other errors are
        /// logged and the method returns normally.
        /// </summary>
        internal static void SendBatchEvents(MessageClientConfiguration configuration, string path, int batchSize, DecryptionHelper helper)
        {
            string baseStep = string.Empty;
            string filePath = string.Empty;
            Profile settingProfile = null;
            EndPointInfo endpoint = null;
            // Running total of serialized message sizes in the current batch, reset at the start
            // of every pass and compared with BATCH_MEMORY_SIZE after each addition.
            long batchCount = 0;
            int messageCount = 0;
            // Counts passes through the do-while loop; the loop ends once this exceeds the
            // configured batch retry count.
            int loopCount = 0;
            // Names of files whose events went into the current batch; they are deleted from the
            // working folder only after a transport reports success.
            List<string> listOfSuccessFiles = new List<string>();
            // Event JSON strings for the HTTP path, filled in step with the EventData list used by
            // AMQP so either transport can send the same batch.
            List<string> primaryDataBatch = new List<string>();
            List<string> listOfCorruptedFiles = new List<string>();
            // Starts true so a profile is built when the per-key folder does not exist yet.
            bool isCreatingProfile = true;
            EventHubClient eventHubClient = null;
            MessagingFactory messagingFactory = null;
            EventHubSender eventHubSender = null;

            // Default transport order, HTTPS first and then AMQP, used unless the endpoint
            // supplies an order of its own.
            List<string> protocolToUse = new List<string> {
                HTTP_PROTOCOL,      //Default HTTPS
                AMQP_PROTOCOL
            };//Store order protocols from endpn

            try
                {
                baseStep = "Build File Paths";
                string primaryFolderPath = path + Path.DirectorySeparatorChar + SettingHelper.GetSubFolderName(configuration.ApiKey);
                string workingFolderPath = primaryFolderPath + Path.DirectorySeparatorChar +
                                            SettingHelper.GetWorkingFolderName();

                // No eventfile at FutureTime Folder, current date
                if (FileHelper.GetNextEventFileDetails(1, primaryFolderPath).Count() < 1)
                    {
                    // When GetNextEventFileDetails finds no file even when asked for one, the run
                    // ends here, before any policy, profile or endpoint work; the finally block
                    // still runs and has nothing to close.
                    return;
                    }

                // exit if the servivce is down
                baseStep = "Load Shutdown Policy";
                // A stored shutdown policy that has not yet expired stops the run with
                // ServiceDisabledException before any file is moved.
                ServicePolicyHelper.LoadShutdownPolicy(path);
                if (ServicePolicyHelper._shutdownPolicy != null &&
                    ServicePolicyHelper._shutdownPolicy.HasExpired == false)
                    {
                    throw new ServiceDisabledException(ServicePolicyHelper._shutdownPolicy.ServiceStatusCode,
                        ServicePolicyHelper._shutdownPolicy.ServiceStatusMessage);
                    }

                string settingFilePath = primaryFolderPath + Path.DirectorySeparatorChar + SettingHelper.GetSettingsFileName();

                baseStep = "Get Device Profile";
                // The settings file is read only when the key's folder exists; a missing folder or
                // a null profile from the file leaves isCreatingProfile true, so a new profile is
                // built and saved.
                if (FileHelper.DirectoryExists(primaryFolderPath))
                    {
                    baseStep = "Get Settings File Data";
                    settingProfile = FileHelper.GetDeviceProfileFromFile(settingFilePath);
                    if (settingProfile == null)
                        {
                        isCreatingProfile = true;
                        }
                    else
                        {
                        isCreatingProfile = false;
                        }
                    }

                if (isCreatingProfile)
                    {
                    baseStep = "Building device profile";
                    settingProfile = BuildAndSaveProfile(settingFilePath);
                    }

                // validate device profile & ID
                baseStep = "Validate Device Profile";
                // BuildAndSaveProfile returns null after WMI and other failures, so the run stops
                // here; this plain Exception carries no offline marker and is only logged by the
                // outer catch.
                if (settingProfile == null || settingProfile.Device == null)
                    {
                    throw new Exception("Device Profile is not valid");
                    }

                baseStep = "Build Application Profile";
                // The device application id is read from the application file on every run.
                ApplicationProfile appProfile = new ApplicationProfile()
                    {
                    DeviceApplicationId = GetDeviceApplicationId(configuration.ApiKey, path),
                    ApplicationKey = configuration.ApiKey,
                    ApplicationVersion = configuration.ApplicationVersion
                    };

                string endpointsFilePath = primaryFolderPath + Path.DirectorySeparatorChar + SettingHelper.GetEventHubProfileName();

                EndPointInfo endpointProtocolInfo = null;

                baseStep = "Read Event Hub Endpoint";
                if (FileHelper.FileExists(endpointsFilePath))
                    {
                    endpoint = FileHelper.GetEndPointInfoFromFile(endpointsFilePath);
                    }

                baseStep = "Validate Event Hub Endpoint";
                // A cached endpoint is reused until it reports HasExpired; otherwise a fresh one
                // is fetched and written back so later runs can reuse it.
                if ((object)endpoint != null && endpoint.HasExpired == false)
                    {
                    //Use stored endpoint
                    endpointProtocolInfo = endpoint;
                    }
                else
                    {
                    baseStep = "Get Event Hub Endpoint";
                    endpoint = GetEventHubEndpoint(configuration, settingProfile);

                    FileHelper.SaveEndPointDataFile(endpointsFilePath, endpoint);

                    endpointProtocolInfo = endpoint;
                    }

                #region Apply Event transport protocol order from endpoint info
                // ProtocolOrder is a comma-separated list, so "AMQP,HTTPS" makes AMQP the first
                // transport tried. The server's list replaces the default only when at least one
                // entry, upper-cased, names a known protocol; the list is then taken as sent, and
                // any entry the switch below does not recognise is passed over.
                if (!string.IsNullOrEmpty(endpointProtocolInfo.ProtocolOrder) && !string.IsNullOrWhiteSpace(endpointProtocolInfo.ProtocolOrder))
                    {
                    List<string> protocolOrderList = endpointProtocolInfo.ProtocolOrder.Split(',').ToList();

                    // Verify user accepte transport protocol
                    List<string> correctProtocolList = new List<string>();
                    foreach (string protocol in protocolOrderList)
                        {
                        if (protocolToUse.Contains(protocol.ToUpper()))
                            {
                            correctProtocolList.Add(protocol);
                            }
                        }

                    // Apply user accepted transport protocol
                    if (correctProtocolList.Count > 0)
                        {
                        protocolToUse = protocolOrderList;
                        }
                    }
                #endregion Apply Event transport protocol order from endpoint info

                // create secure directory for processing
                SecureFileHelper.CreateSecureDirectory(workingFolderPath);

                // Loop till batch events are sent or exception
                do
                    {
                    // Each pass starts a new batch: the size total, message count and EventData
                    // list are reset, while the success and corrupted file lists were cleared at
                    // the end of the previous pass.
                    batchCount = 0;
                    messageCount = 0;
                    // The while condition is checked after each pass, so with a retry count of 2
                    // there are at most three passes: after the third, loopCount is 3 and the
                    // condition fails.
                    loopCount++;
                    List<EventData> messagesToSend = new List<EventData>();

                    #region Pick Current/Past Event message file
                    // Pick Current/Past Event message file
                    baseStep = "Get next event details for sending";
                    // Asks for up to batchSize file names, each joined below to both the primary
                    // and the working folder.
                    List<string> filesToProcess = FileHelper.GetNextEventFileDetails(batchSize, primaryFolderPath);
                    #endregion Pick Current/Past Event message file

                    // get array of events
                    baseStep = "Get next events messages";
                    if ((object)filesToProcess != null && (filesToProcess?.Count > 0))
                        {
                        foreach (string fileName in filesToProcess)
                            {
                            // Each file has its own try, so one bad file is recorded and skipped
                            // without stopping the rest of the batch, except for a file-access
                            // error, which ends the run.
                            try
                                {
                                baseStep = "Build File Path";
                                string sourceFilePath = primaryFolderPath + Path.DirectorySeparatorChar + fileName;
                                string destinationFilePath = workingFolderPath + Path.DirectorySeparatorChar + fileName;

                                baseStep = "Check if file can be deleted by current user";
                                FileInfo fileInfo = new FileInfo(destinationFilePath);
                                // Creating the destination directory first lets a name that
                                // includes a subfolder keep that subfolder inside the working
                                // folder.
                                fileInfo.Directory.Create(); // If the directory already exists, this method does nothing.
                                // Once moved, the file is out of the queue; the paths below either
                                // delete it, move it back on overflow or send failure, or leave it
                                // for cleanup.
                                File.Move(sourceFilePath, destinationFilePath);

                                baseStep = "get encrypted message from file";
                                // The content is read into a SecureString, which is disposed as
                                // soon as MessageToSecureFields has turned it into fields.
                                SecureString encryptedMessage = FileHelper.GetEncryptedMessageFromFile(destinationFilePath);
                                // Only a non-empty file is turned into an event.
                                if (encryptedMessage.Length > 0)
                                    {
                                    baseStep = "Check decryption requirement";

                                    // Recover message to be readable including decryption
                                    List<JsonFieldItem> secureMessageFields = MessageTransformer.MessageToSecureFields(encryptedMessage);
                                    // clean memory SecureString
                                    encryptedMessage.Dispose();

                                    // Two flags stored in the event decide how its EV value is
                                    // decrypted; a missing or unparsable flag leaves TryParse with
                                    // false.
                                    bool isInternalEventEncryptionSupport = false;
                                    bool isComplexEvent = false;
                                    bool.TryParse(MessageTransformer.ValueFromFields(secureMessageFields, "IsEncryptionSupported"), out isInternalEventEncryptionSupport);
                                    bool.TryParse(MessageTransformer.ValueFromFields(secureMessageFields, "IsComplexEvent"), out isComplexEvent);

                                    baseStep = "Refine eventJson";
                                    // The flag fields and isEvEmpty are removed so they do not
                                    // reach the hub.
                                    secureMessageFields = MessageTransformer.RemoveField(secureMessageFields, "IsEncryptionSupported");
                                    secureMessageFields = MessageTransformer.RemoveField(secureMessageFields, "IsComplexEvent");
                                    secureMessageFields = MessageTransformer.RemoveField(secureMessageFields, "isEvEmpty");

                                    baseStep = "Update Event sent time";
                                    // ESTS is stamped with the send time using the invariant
                                    // culture, so its format does not depend on the machine's
                                    // locale.
                                    MessageTransformer.FieldsUpdate(secureMessageFields, "ESTS", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), false, true);

                                    // Recover Event to be readable including decryption based on IsComplexEvent
                                    string eventValue = MessageTransformer.ValueFromFields(secureMessageFields, "EV");
                                    // A complex event's EV holds named fields, each decrypted on
                                    // its own, with blank fields written back as empty strings; a
                                    // simple event's EV is decrypted as one string only when its
                                    // encryption flag is set. With no helper, EV is sent as
                                    // stored.
                                    if (isComplexEvent)
                                        {
                                        if (helper != null)
                                            {
                                            baseStep = "Decrypt eventJson";
                                            List<JsonFieldItem> eventFields = MessageTransformer.EventValueToFields(eventValue);
                                            foreach (var each in eventFields)
                                                {
                                                var decryptedValue = string.Empty;
                                                if (!string.IsNullOrWhiteSpace(each.Value))
                                                    {
                                                    // Method Decrypt is extension of ClientLib for Decrypt at User level. 
                                                    decryptedValue = helper.Decrypt(each.Value);
                                                    }
                                                MessageTransformer.FieldsUpdate(eventFields, each.Name, decryptedValue, false, true);
                                                }
                                            eventValue = MessageTransformer.FieldsToMessage(eventFields);
                                            }
                                        }
                                    else if (isInternalEventEncryptionSupport && !string.IsNullOrWhiteSpace(eventValue))
                                        {
                                        if (helper != null)
                                            {
                                            baseStep = "Decrypt eventJson";
                                            // Method Decrypt is extension of ClientLib for Decrypt at User level. 
                                            eventValue = helper.Decrypt(eventValue);
                                            }
                                        }
                                    baseStep = " Update Decrypted value";
                                    MessageTransformer.FieldsUpdate(secureMessageFields, "EV", eventValue, isComplexEvent, false);

                                    baseStep = "Build event json";
                                    // FieldsToMessage rebuilds the event JSON from the edited
                                    // fields before the profile fields are merged in.
                                    string messageToJson = MessageTransformer.FieldsToMessage(secureMessageFields);

                                    baseStep = "Enrich message with device and OS info";
                                    List<JsonFieldItem> profileList = GetProfilesJsonList(settingProfile.Device, appProfile);

                                    baseStep = "JSON the message";
                                    string profileString = MessageTransformer.FieldsToMessage(profileList);

                                    // Add Device and Application details into eventJson for Event Hub
                                    baseStep = "Enrich Message with event details";
                                    // JsonAddUpdate merges the device and application fields into
                                    // the event JSON, giving the final body for both transports.
                                    string updatedEventJson = MessageTransformer.JsonAddUpdate(messageToJson, profileString);

                                    // Create Eventhub message object
                                    baseStep = "Create EventData()";
                                    EventData message = new EventData(Encoding.UTF8.GetBytes(updatedEventJson));
                                    // The PROTO property marks the EventData as sent over AMQP;
                                    // the HTTP path attaches its own property map instead.
                                    message.Properties[EVENT_SENDING_PROTOCOL_KEY] = AMQP_PROTOCOL;
                                    // An event whose serialized size is 256000 bytes or more is
                                    // never sent; its file is listed as corrupted and deleted
                                    // after the send step.
                                    long eventhubMessageSize = message.SerializedSizeInBytes;

                                    // Check the eventhub message size(limit is 256KB)
                                    if (eventhubMessageSize < BATCH_MEMORY_SIZE)
                                        {
                                        // Accumulate event message size
                                        batchCount += eventhubMessageSize;
                                        // The total is checked after adding: with 150000-byte
                                        // events the first brings it to 150000 and is kept, while
                                        // the second would make 300000, so it is not added and the
                                        // pass stops reading files.
                                        baseStep = "Validate batch size";

                                        //Stop if Event Batch memory size limit is 256KB
                                        if (batchCount < BATCH_MEMORY_SIZE)
                                            {
                                            messageCount++;

                                            baseStep = "Add message to batch";
                                            primaryDataBatch.Add(updatedEventJson);
                                            messagesToSend.Add(message);

                                            listOfSuccessFiles.Add(fileName);
                                            }
                                        else
                                            {
                                            // The overflowing file goes back to its original
                                            // place, and the names after it in this pass were
                                            // never moved, so they stay queued.
                                            File.Move(destinationFilePath, sourceFilePath);
                                            break;
                                            }
                                        }
                                    else
                                        listOfCorruptedFiles.Add(fileName);
                                    }
                                }
                            catch (JsonException)
                                {
                                // Unparsable JSON marks the file as corrupted; it is deleted after
                                // the send step and the loop moves on to the next name.
                                listOfCorruptedFiles.Add(fileName);
                                continue;
                                }
                            catch (UnauthorizedAccessException unAuthEx)
                                {
                                // Delete all the event files from Working Folder
                                FileHelper.MoveFiles(workingFolderPath, primaryFolderPath);
                                // Lack of file access ends the whole run: MoveFiles is called from
                                // the working folder back to the primary folder and the working
                                // folder is deleted before the exception propagates.
                                Directory.Delete(workingFolderPath, true);

                                throw unAuthEx;
                                }
                            catch (Exception)
                                {
                                // Any other per-file error is also treated as a corrupted file.
                                listOfCorruptedFiles.Add(fileName);
                                continue;
                                }
                            } // end for loop
                        }

                    #region Send to eventHub
                    // Send to eventHub if there are event to send
                    if (messagesToSend.Count > 0)
                        {
                        baseStep = "Send()";

                        Trace.TraceInformation("Sending batch message: {0}", DateTime.UtcNow);

                        #region Fallback with Sending Protocols

                        // Tries each transport in order and stops at the first success; a failure
                        // other than a proxy error is logged and the next transport is tried.
                        var flagEventSent = false;
                        // Go further with n- transport protocol(HTTP or AMQP) while Event transmitted failure
                        foreach (string eachProtocol in protocolToUse)
                            {
                            if (endpointProtocolInfo.HasExpired)
                                {
                                // An endpoint that expires during the run is replaced before the
                                // next attempt, and the open AMQP objects are closed first because
                                // they were built from the old token.
                                CloseEventHubConnection(ref messagingFactory, ref eventHubClient, ref eventHubSender);

                                baseStep = "Get Event Hub Endpoint";
                                endpoint = GetEventHubEndpoint(configuration, settingProfile);

                                FileHelper.SaveEndPointDataFile(endpointsFilePath, endpoint);
                                endpointProtocolInfo = endpoint;
                                }

                            try
                                {
                                // Names are matched upper-cased, so "amqp" from the server still
                                // selects AMQP; a name that matches no case leaves flagEventSent
                                // false.
                                switch (eachProtocol.ToUpper())
                                    {

                                    case HTTP_PROTOCOL:
                                        flagEventSent = SendEventViaHttp(configuration, endpointProtocolInfo, primaryDataBatch);
                                        break;
                                    case AMQP_PROTOCOL:
                                        flagEventSent = SendEventViaAMQP(ref messagingFactory, ref eventHubClient, ref eventHubSender, endpointProtocolInfo, messagesToSend);
                                        break;
                                    }
                                }
                            catch (ProxySettingException proxyEx)
                                {
                                // Delete all the event files from Working Folder
                                FileHelper.MoveFiles(workingFolderPath, primaryFolderPath);
                                // A proxy error ends the run at once: files return from the
                                // working folder to the primary folder, the exception is marked
                                // offline and the AMQP objects are closed before it propagates.
                                Directory.Delete(workingFolderPath, true);
                                proxyEx.Data.Add(SettingHelper.GetOfflineExceptionName(), true);

                                Trace.TraceError("Sending to eventhub failed");
                                CloseEventHubConnection(ref messagingFactory, ref eventHubClient, ref eventHubSender);
                                eventHubClient = null;
                                messagingFactory = null;
                                endpoint = null;
                                primaryDataBatch.Clear();

                                throw proxyEx;
                                }
                            catch (Exception er)
                                {
                                Trace.TraceError("Error in seding event", er);

                                flagEventSent = false;
                                }

                            // Finish sending event, do not transmite via n-transport protocol
                            if (flagEventSent)
                                {
                                // Clearing the string batch here keeps these events from being
                                // resent with the next pass, since the list is declared outside
                                // the loop.
                                primaryDataBatch.Clear();
                                // Delete Event files have been transmitted
                                baseStep = "Mark sent files for cleanup";
                                // Only files that made it into the batch are deleted; files
                                // deferred by the size limit stay in the queue.
                                FileHelper.DeleteFiles(workingFolderPath, listOfSuccessFiles);

                                FileHelper.DeleteEmptyDirectory(primaryFolderPath);
                                break;
                                }
                            } // protocolToUse for loop

                        #endregion Fallback with Sending Protocols

                        // Verify no Event transmitted
                        if (flagEventSent == false)
                            {
                            // Move All Event Files From Future Time Folder to Primary Directory
                            FileHelper.MoveFiles(workingFolderPath, primaryFolderPath);
                            // When every transport failed, files return from the working folder to
                            // the primary folder and an Exception carrying the offline marker is
                            // thrown, which the outer catch rethrows instead of swallowing.
                            Directory.Delete(workingFolderPath, true);
                            Trace.TraceError("Sending to eventhub failed");
                            CloseEventHubConnection(ref messagingFactory, ref eventHubClient, ref eventHubSender);
                            eventHubClient = null;
                            messagingFactory = null;
                            endpoint = null;
                            primaryDataBatch.Clear();

                            throw new Exception("EventHub Send Failure")
                            {
                                Data = { { SettingHelper.GetOfflineExceptionName(), true } }
                            };
                            }
                        } // Message Send

                    #endregion Send to eventHub

                    // Corrupted files are deleted after the send step so they are not picked up
                    // again; this also runs in passes where nothing was sent.
                    if (listOfCorruptedFiles.Count > 0)
                        {
                        // cleanup corrupted events in the batch
                        baseStep = "Issue unreadable files Cleanup";
                        FileHelper.DeleteFiles(workingFolderPath, listOfCorruptedFiles);
                        FileHelper.DeleteEmptyDirectory(primaryFolderPath);

                        listOfCorruptedFiles.Clear();
                        }

                    // Clean message IDs
                    listOfSuccessFiles.Clear();
                    }
                while (FileHelper.IsMessagesAvailableToSend(primaryFolderPath, SettingHelper.GetSendThresholdInSeconds()) && (loopCount <= SettingHelper.GetBatchSendRetryCount()));
                } // Message(Event) File Exist
            catch (ProxySettingException proxyEx)
                {
                // Proxy, policy, web and file-access errors are logged with the current step and
                // rethrown unchanged.
                Trace.TraceError("Send Batch Events:{0}|{1}", baseStep, proxyEx);
                throw;
                }
            catch (ServicePolicyException serviceEx)
                {
                Trace.TraceError("Send Batch Events:{0}|{1}", baseStep, serviceEx);
                throw;
                }
            catch (WebException webEx)
                {
                Trace.TraceError("Send Batch Events:{0}|{1}", baseStep, webEx);
                throw;
                }
            catch (UnauthorizedAccessException unAuthEx)
                {
                Trace.TraceError("Send Batch Events:{0}|{1}", baseStep, unAuthEx);
                //Terminate Job
                throw;
                }
            catch (Exception ex)
                {
                // Write exception
                if (ex.Data.Count > 0 && ex.Data[SettingHelper.GetOfflineExceptionName()] != null)
                    {
                    // An exception whose Data holds the offline marker is passed on to the caller;
                    // anything else is logged and the run ends without an error reaching the
                    // caller.
                    throw ex;
                    }

                Trace.TraceError("Send Batch Events:{0}|{1}", baseStep, ex);
                return;
                }
            finally
                {
                // Closes the AMQP sender, client and factory on every exit, including the early
                // return and thrown exceptions; null references are skipped.
                CloseEventHubConnection(ref messagingFactory, ref eventHubClient, ref eventHubSender);
                }
            }

        /// <summary>
        /// Posts one prepared message to the hub over HTTPS and reports whether it was accepted.
        /// The URL is the namespace address with its sb: scheme replaced by https:, followed by the
        /// hub name, a publishers segment, the publisher and a messages segment, so the namespace
        /// address is expected to end with a slash.
        /// </summary>
        internal static bool SendEvent(MessageClientConfiguration configuration, EndPointInfo endpoint, string messageData)
        {
            var baseStep = string.Empty;
            bool flag = true;

            // build URL
            string url = string.Format(endpoint.NamespaceUrl.Replace("sb:", "https:"));
            url += string.Format("{0}/publishers/{1}/messages", endpoint.EventHubName, endpoint.Publisher);

            try
                {
                // Ensure the client does not send more than 256 kb in a single transmission
                if (Encoding.UTF8.GetByteCount(messageData) < BATCH_MEMORY_SIZE)
                    {
                    // Only a message under 256000 UTF-8 bytes is posted; larger ones are logged as
                    // a warning.
                    StringContent data = new StringContent(messageData);
                    Trace.TraceInformation("Sending message: {0}", DateTime.UtcNow);
                    // The client is built per call with the endpoint token as authorization and
                    // disposed when the post completes.
                    using (HttpClient httpClient = MakeEventHubClient(url, endpoint, configuration.Timeout, configuration.UserProxy))
                        {
                        using (HttpResponseMessage response = httpClient.PostAsync(url, data).Result)
                            {
                            // A failed status is logged with its response body; 407 becomes
                            // ProxySettingException, and any other failure returns false.
                            if (!response.IsSuccessStatusCode)
                                {
                                string responseBody = response.Content.ReadAsStringAsync().Result;
                                Trace.TraceError("{0} ({1}) {2}", (int)response.StatusCode, response.ReasonPhrase, responseBody);

                                if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                                    {
                                    throw new ProxySettingException($"{(int)response.StatusCode}:{response.ReasonPhrase}");
                                    }

                                flag = false;
                                }
                            }
                        }
                    }
                else
                    {
                    Trace.TraceWarning("Message Size is greater than 256K");
                    }
                }
            catch (ProxySettingException)
                {
                throw;
                }
            catch (Exception ex)
                {
                // Timeouts and network errors are logged, handed to InternetProxyExceptionHandler
                // with the user proxy settings, and reported as false if that call returns.
                Trace.TraceError("Sending to eventhub failed", ex);
                InternetProxyExceptionHandler.CheckForAndThrowProxySettingsException(configuration.UserProxy, ex);
                flag = false;
                }
            
            return flag;
        }

        /// <summary>
        /// Produces the final JSON for one event without touching any file. It applies the same
        /// flag removal, ESTS stamp, decryption and profile enrichment that SendBatchEvents applies
        /// to stored files, but reads the event from a plain string with MessageToFields. Empty or
        /// null input is logged and returns an empty string; any failure while building is logged
        /// with its step and rethrown.
        /// </summary>
        internal static string BuildMessage(string messageData, DeviceProfile profile, ApplicationProfile applicationProfile, DecryptionHelper helper)
        {
            var baseStep = string.Empty;
            var message = string.Empty;
            try
                {
                baseStep = "Read eventJson";
                if (!String.IsNullOrEmpty(messageData))
                    {
                    List<JsonFieldItem> secureMessageFields = MessageTransformer.MessageToFields(messageData);

                    bool isInternalEventEncryptionSupport = false;
                    bool isComplexEvent = false;
                    bool.TryParse(MessageTransformer.ValueFromFields(secureMessageFields, "IsEncryptionSupported"), out isInternalEventEncryptionSupport);
                    bool.TryParse(MessageTransformer.ValueFromFields(secureMessageFields, "IsComplexEvent"), out isComplexEvent);

                    baseStep = "Refine eventJson";
                    secureMessageFields = MessageTransformer.RemoveField(secureMessageFields, "IsEncryptionSupported");
                    secureMessageFields = MessageTransformer.RemoveField(secureMessageFields, "IsComplexEvent");
                    secureMessageFields = MessageTransformer.RemoveField(secureMessageFields, "isEvEmpty");

                    baseStep = "Update Event sent time";
                    MessageTransformer.FieldsUpdate(secureMessageFields, "ESTS", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), false, true);

                    string eventValue = MessageTransformer.ValueFromFields(secureMessageFields, "EV");
                    // A complex event's EV is decrypted field by field and a simple one as a
                    // single string when its encryption flag is set; without a helper EV is kept
                    // as given.
                    if (isComplexEvent)
                        {
                        if (helper != null)
                            {
                            baseStep = "Decrypt eventJson";
                            List<JsonFieldItem> eventFields = MessageTransformer.EventValueToFields(eventValue);
                            foreach (var each in eventFields)
                                {
                                var decryptedValue = string.Empty;
                                if (!string.IsNullOrWhiteSpace(each.Value))
                                    {
                                    // Method Decrypt is extension of ClientLib for Decrypt at User level. 
                                    decryptedValue = helper.Decrypt(each.Value);
                                    }
                                MessageTransformer.FieldsUpdate(eventFields, each.Name, decryptedValue, false, true);
                                }
                            eventValue = MessageTransformer.FieldsToMessage(eventFields);
                            }
                        }
                    else if (isInternalEventEncryptionSupport && !string.IsNullOrWhiteSpace(eventValue))
                        {
                        if (helper != null)
                            {
                            baseStep = "Decrypt eventJson";
                            // Method Decrypt is extension of ClientLib for Decrypt at User level. 
                            eventValue = helper.Decrypt(eventValue);
                            }
                        }
                    baseStep = " Update Decrypted value";
                    MessageTransformer.FieldsUpdate(secureMessageFields, "EV", eventValue, isComplexEvent, false);

                    baseStep = "Build event json";
                    string messageToJson = MessageTransformer.FieldsToMessage(secureMessageFields);

                    baseStep = "Enrich message with device and OS info";
                    List<JsonFieldItem> profileList = GetProfilesJsonList(profile, applicationProfile);

                    baseStep = "JSON the message";
                    string profileString = MessageTransformer.FieldsToMessage(profileList);

                    // Add Device and Application details into eventJson for Event Hub
                    baseStep = "Enrich Message with event details";
                    message = MessageTransformer.JsonAddUpdate(messageToJson, profileString);
                    }
                else
                    {
                    Trace.TraceError("Build Message: Message can not be empty");
                    }
                }
            catch (Exception ex)
                {
                Trace.TraceError("Build Message:{0}|{1}", baseStep, ex);
                throw;
                }
            return message;
            }

        /// <summary>
        /// Rebuilds the saved device profile when the settings file is missing, reads back as null,
        /// or is older than the refresh threshold. With a threshold of 86400 seconds, a profile
        /// saved 25 hours ago is rebuilt and one saved 23 hours ago is kept. Every error, including
        /// an unparsable lastSavedDateTime, is only logged.
        /// </summary>
        internal static void RefreshDeviceProfile(string folderPath, string apiKey)
        {
            //variable used for logging exception
            string baseStep = string.Empty;
            try
                {
                // Unlike SendBatchEvents, the folder path is used as given and not passed through
                // SettingHelper.GetFolderPath.
                string settingFilePath = folderPath + Path.DirectorySeparatorChar + SettingHelper.GetSubFolderName(apiKey) + Path.DirectorySeparatorChar + SettingHelper.GetSettingsFileName();

                baseStep = "Check if Settings file exists";
                if (FileHelper.FileExists(settingFilePath))
                    {
                    baseStep = "Get Settings File Data";
                    Profile settingProfile = FileHelper.GetDeviceProfileFromFile(settingFilePath);
                    if (settingProfile != null)
                        {
                        // The stored time was written from UtcNow without a zone marker, so the
                        // parsed value is subtracted directly from UtcNow.
                        DateTime lastSavedDateTime = DateTime.Parse(settingProfile.lastSavedDateTime);
                        if ((DateTime.UtcNow - lastSavedDateTime).TotalSeconds > SettingHelper.GetProfileRefreshThresholdInSeconds())
                            {
                            BuildAndSaveProfile(settingFilePath);
                            }
                        }
                    else
                        {
                        BuildAndSaveProfile(settingFilePath);
                        }
                    }
                else
                    {
                    BuildAndSaveProfile(settingFilePath);
                    }
                }
            catch (Exception e)
                {
                Trace.TraceError("Refresh Device Profile : {0} - {1}", baseStep, e);
                }
            }

        /// <summary>
        /// Passes straight through to FileHelper for the compressed contents of an XML file.
        /// </summary>
        internal static byte[] CompressXmlFile(string filePath)
            {
            return FileHelper.GetCompressedXmlFile(filePath);
            }

        /// <summary>
        /// Wraps each value as the EV field of a one-field message and checks that the result is
        /// valid JSON. The loop stops with false at the first JsonException; otherwise the returned
        /// value is the check's result for the last input, and no inputs give false.
        /// </summary>
        internal static bool ValidateJsonInputs(params string[] jsonValuesToValidate)
            {
            bool outValue = false;

            for (int index = 0; index < jsonValuesToValidate.Length; index++)
                {
                JsonFieldItem item = new JsonFieldItem();
                item.Name = "EV";
                item.Value = jsonValuesToValidate[index];

                // FieldsToMessage embeds the value exactly as EV would appear in a real event, so
                // the check mirrors what is later sent.
                string json = MessageTransformer.FieldsToMessage(new List<JsonFieldItem>() { item });
                try
                    {
                    outValue = Utility.ValidateJson(json);
                    }
                catch (JsonException)
                    {
                    outValue = false;
                    break;
                    }
                }

            return outValue;
            }
        #endregion internal methods

        #region Eventhub client methods
        /// <summary>
        /// Closes the sender, then the client, then the factory, skipping any that are null or
        /// already closed, so repeated calls are harmless. The references are not reset here;
        /// SendEventViaAMQP's IsClosed checks make it rebuild closed objects.
        /// </summary>
        private static void CloseEventHubConnection(ref MessagingFactory messagingFactory, ref EventHubClient eventHubClient, ref EventHubSender eventHubSender)
        {
            if (eventHubSender != null && !eventHubSender.IsClosed)
                {
                eventHubSender.Close();
                }

            if (eventHubClient != null && !eventHubClient.IsClosed)
                {
                eventHubClient.Close();
                }

            if (messagingFactory != null && !messagingFactory.IsClosed)
                {
                messagingFactory.Close();
                }
        }

        /// <summary>
        /// Reuses the factory, client and sender passed by reference, recreating each one that is
        /// missing or closed. A new factory first closes whatever client and sender remain, so both
        /// are rebuilt on it. SendBatch sends the whole batch in one call and reports failure by
        /// throwing, which is why success is returned as plain true.
        /// </summary>
        private static bool SendEventViaAMQP(ref MessagingFactory messagingFactory, ref EventHubClient eventHubClient, ref EventHubSender eventHubSender, EndPointInfo endpoint, List<EventData> messages)
        {
            //Open eventhub connection 
            if ((object)messagingFactory == null || messagingFactory.IsClosed)
                {
                CloseEventHubConnection(ref messagingFactory, ref eventHubClient, ref eventHubSender);
                messagingFactory = GetMessagingFactory(endpoint);
                }

            if ((object)eventHubClient == null || eventHubClient.IsClosed)
                {
                eventHubClient = messagingFactory.CreateEventHubClient(endpoint.EventHubName);
                }

            if ((object)eventHubSender == null || eventHubSender.IsClosed)
                {
                // The sender is bound to the endpoint's publisher, so every event in the batch is
                // sent under that publisher name.
                eventHubSender = eventHubClient.CreateSender(endpoint.Publisher);
                }

            // Transfer eventData to Eventhub
            eventHubSender.SendBatch(messages);

            return true;    //Via AMQP, success sent without any flag
        }

        /// <summary>
        /// Posts the whole batch as one JSON array, each entry holding the event text under Body
        /// and a UserProperties map with PROTO set to HTTPS and FLAG set to QUARTZ. The URL is
        /// built as in SendEvent. Up to three attempts are made with a 15-second wait after each
        /// failure; a proxy error stops the retries at once.
        /// </summary>
        private static bool SendEventViaHttp(MessageClientConfiguration configuration, EndPointInfo endpoint, List<string> messagesToSend)
        {
            string url = string.Format(endpoint.NamespaceUrl.Replace("sb:", "https:"));
            url += string.Format("{0}/publishers/{1}/messages", endpoint.EventHubName, endpoint.Publisher);

            List<Dictionary<string, object>> batchMessages = new List<Dictionary<string, object>>();
            foreach (var message in messagesToSend)
                {
                batchMessages.Add(new Dictionary<string, object>(){
                        { HTTP_EVENT_BATCH_BODY_TAG, message },
                        { HTTP_EVENT_USER_PROPERTY_TAG , new Dictionary<string, string>(){
                            { EVENT_SENDING_PROTOCOL_KEY, HTTP_PROTOCOL} ,
                            { AMQP_FAILURE_TAG, AMQP_FAILURE_TAG_VALUE} } }
                    });
                }
            // The array is serialized once, and the same text is reused by every attempt.
            string json = JsonConvert.SerializeObject(batchMessages);
            bool isSuccessfullySent = false;

            // After a failure the loop waits and continues; after a success it breaks, so
            // isSuccessfullySent reflects the last attempt made.
            for (int retryCount = 0; retryCount < 3; retryCount++)
                {
                try
                    {
                    // A new WebClient is built for each attempt with the token, content type and
                    // proxy applied, following the same three proxy cases as MakeHttpClient.
                    using (WebClient webClient = new WebClient())
                        {
                        webClient.Headers[AUTHORIZATION_HEADER] = endpoint.Token;
                        webClient.Headers[HttpRequestHeader.ContentType] = HTTP_BATCH_SEND_CONTENT_TYPE;

                        // Enable default system network proxy
                        if (configuration.UserProxy == null || (configuration?.UserProxy?.Proxy != null))
                            {
                            if (configuration?.UserProxy?.Proxy == null)
                                {
                                var defaultProxy = WebRequest.Create(url).Proxy;
                                defaultProxy.Credentials = CredentialCache.DefaultCredentials;
                                webClient.Proxy = defaultProxy;
                                }
                            else
                                {
                                webClient.Proxy = configuration?.UserProxy?.Proxy;
                                }
                            }
                        else if (ValidateProxy(configuration.UserProxy))
                            {
                            WebProxy webProxy = null;
                            string proxyServer = string.Format("{0}:{1}", configuration.UserProxy.ProxyUri.ToString(), configuration.UserProxy.ProxyUri.Port);
                            NetworkCredential networkCredential = new NetworkCredential(configuration.UserProxy.Username, configuration.UserProxy.Password, configuration.UserProxy.Domain);

                            webProxy = new WebProxy(proxyServer, false)
                            {
                                UseDefaultCredentials = false,
                                Credentials = networkCredential
                            };

                            webClient.Proxy = webProxy;
                            }

                        // UploadString posts the JSON and throws WebException on a non-success
                        // status, which sends control to the retry path.
                        webClient.UploadString(url, json);
                        }

                    isSuccessfullySent = true;
                    }
                catch (ProxySettingException)
                    {
                    throw;
                    }
                catch (Exception ex)
                    {
                    Trace.TraceError(String.Format("Error on sending event via HTTP : {0}", ex));
                    InternetProxyExceptionHandler.CheckForAndThrowProxySettingsException(configuration.UserProxy, ex);
                    isSuccessfullySent = false;
                    // The wait blocks the calling thread, and it also runs after the third failure
                    // before the method returns false.
                    System.Threading.Tasks.Task.Delay(EVENTHUB_WEBCLIENT_RETRY_INERVAL * 1000).Wait();
                    continue; // Retry to Upload
                    }

                break;  //Break the Retry Loop, post Message
                }

            return isSuccessfullySent;
        }
        #endregion Eventhub client methods
        }
    }
