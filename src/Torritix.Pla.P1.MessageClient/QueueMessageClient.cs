/*
 * Gives the process one shared client that turns each caller call into event JSON. It tries to
 * send the event at once, and if that fails it hands the event to MessageHelper.QueueEvent. Every
 * send goes through SendEvent, which checks the shutdown policy, loads the device and application
 * profiles and the endpoint info from files under the configured folder when they are missing or
 * expired, wraps the event and sends it. ScheduleStart arms a one-shot timer whose handler starts
 * a Quartz scheduler with a send job and a profile-refresh job, and a job listener routes their
 * exceptions and profile reloads back into this class. Separate static locks guard the cached
 * profiles and the endpoint.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Torritix.Pla.P1.Common;
using Torritix.Pla.P1.Common.Dto;
using Torritix.Pla.P1.MessageClient.Exceptions;
using Newtonsoft.Json;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;

namespace Torritix.Pla.P1.MessageClient
{

    public sealed class QueueMessageClient : IDisposable
    {
        /// <summary>
        /// Backing field for Configuration. It is internal so other types in the assembly can read
        /// it, and Clear sets it to null.
        /// </summary>
        internal MessageClientConfiguration _configuration;

        /// <summary>
        /// MessageClient Configuration
        /// </summary>
        public MessageClientConfiguration Configuration
        {
            get
            {
                return _configuration;
            }
            private set
            {
                _configuration = value;
            }
        }

        /// <summary>
        /// Device Profile
        /// </summary>
        private Profile _profile;

        /// <summary>
        /// Application Profile
        /// </summary>
        private ApplicationProfile _applicationProfile;

        /// <summary>
        /// Cloud service endpoint
        /// </summary>
        private EndPointInfo _eventhubinfo;

        /// <summary>
        /// Decryption callback supplied by the invoker
        /// </summary>
        private Func<String, String> _decryptionCallback;

        /// <summary>
        /// The endpoint passed to MessageHelper.SendEvent. Only LoadEndPointInfo replaces it, while
        /// holding _endPointLock, and Clear resets it to null.
        /// </summary>
        public EndPointInfo EventHubInfo
        {
            get
            {
                return _eventhubinfo;
            }
            private set
            {
                _eventhubinfo = value;
            }
        }

        public delegate void ExceptionEventHandler(object sender, ExceptionReachedEventArgs e);

        /// <summary>
        /// Raised through BeginInvoke, so subscribers run asynchronously and the raiser does not
        /// wait for them. It is raised only when someone has subscribed.
        /// </summary>
        public event ExceptionEventHandler ExceptionEvent;

        /// <summary>
        /// The process-wide instance. Dispose and Clear set it to null, so the next GetInstance
        /// call builds a new client.
        /// </summary>
        internal static QueueMessageClient _instance;
        /// <summary>
        /// Guards only the creation of _instance in GetInstance.
        /// </summary>
        private static object _instanceLock = new Object();
        /// <summary>
        /// Serialises LoadProfiles, which SendEvent and the job listener's Reload_Profile can both
        /// call. The lock is static, so it is shared by every instance.
        /// </summary>
        private static object _profileLock = new Object();
        /// <summary>
        /// Serialises LoadEndPointInfo, so that two senders do not both fetch and save the endpoint
        /// file at once.
        /// </summary>
        private static object _endPointLock = new Object();

        /// <summary>
        /// Scheduler for Quartz
        /// </summary>
        private IScheduler _scheduler;

        /// <summary>
        /// Start timer to delay the start
        /// </summary>
        private Timer _startTimer;

        /// <summary>
        /// Send Job
        /// </summary>
        private JobKey _sendJobKey;

        private QueueMessageClient()
        {
        }

        /// <summary>
        /// Keeps the callback that QueueMetricEvent, QueueComplexEvent and every DecryptionHelper
        /// use. It also writes the result of SettingHelper.GetFolderPath back into the
        /// configuration's FolderPath.
        /// </summary>
        private QueueMessageClient(MessageClientConfiguration configuration, Func<string, string> decryptionCallback)
        {
            _configuration = configuration;

            _decryptionCallback = decryptionCallback;

            configuration.FolderPath = SettingHelper.GetFolderPath(configuration.FolderPath);
        }

        /// <summary>
        /// The configuration is validated on every call, so an invalid one throws ArgumentException
        /// even when an instance already exists. The outer null check avoids taking the lock once
        /// the instance is built, and the inner check stops two racing threads from both
        /// constructing one. After the first build, the configuration and callback passed to later
        /// calls are not used.
        /// </summary>
        public static QueueMessageClient GetInstance(MessageClientConfiguration configuration, Func<string, string> decryptionCallback)
        {
            if (configuration.IsValidConfiguration)
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new QueueMessageClient(configuration, decryptionCallback);
                        }
                    }
                }
                return _instance;
            }
            throw new ArgumentException("Configration is invalid. Please provide all the required configuration");
        }

        /// <summary>
        /// Initiate the start of heartbeat and message send process
        /// </summary>
        public void ScheduleStart()
        {
            // Only the first call creates the timer. Later calls do nothing until ScheduleStop
            // sets _startTimer back to null. The setting is in seconds and Interval is in
            // milliseconds, so a setting of 30 gives 30000. AutoReset false makes the timer fire
            // once.
            if (_startTimer == null)
            {
                //Initiate a timer to delay the start of the scheduled jobs
                _startTimer = new Timer()
                {
                    AutoReset = (false),
                    Enabled = (true),
                    Interval = (SettingHelper.GetDelayedStartTimeInSeconds() * 1000)
                };

                // The Elapsed handler runs on a thread-pool thread, not on the caller's thread.
                _startTimer.Elapsed += startTimer_Elapsed;
                _startTimer.Start();
            }
        }

        /// <summary>
        /// Triggers when the Delay Timer Expires - this will initialize scheduler and start
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void startTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A new scheduler is built only when there is none or the old one was shut down. A
            // restart after ScheduleStop therefore builds a fresh schedule, while an elapse that
            // finds a live scheduler does nothing.
            try
            {
                _startTimer.Stop();

                if (_scheduler == null || _scheduler.IsShutdown)
                {
                    //Quatrz Scheduler - cron expression
                    var schedulerFactory = new StdSchedulerFactory(new NameValueCollection
                    {
                        {"quartz.threadPool.threadCount", "3"},
                        {"quartz.scheduler.instanceName", "TorritixPlatinumScheduler"}
                    });

                    // The handler is void, so the asynchronous factory call is blocked on
                    // synchronously.
                    _scheduler = schedulerFactory.GetScheduler().GetAwaiter().GetResult();

                    //1. Message Send Job
                    var sendMessagejob = JobBuilder.Create<SendMessageJob>()
                        .UsingJobData("config-ApiKey", _configuration.ApiKey)
                        .UsingJobData("config-SecretKey", _configuration.SecretKey)
                        .UsingJobData("config-Timeout", _configuration.Timeout.ToString())
                        .UsingJobData("config-WebSvcEndPoint", _configuration.WebSvcEndPoint)
                        .UsingJobData("setting-FolderPath", SettingHelper.GetFolderPath(_configuration.FolderPath))
                        .UsingJobData("setting-Batch-Size", SettingHelper.GetBatchSize().ToString())
                        .UsingJobData("setting-Instance-Name", System.Reflection.Assembly.GetExecutingAssembly().GetName().Name)
                        .UsingJobData("config-AppVersion", _configuration.ApplicationVersion)
                        .WithIdentity("sendMessages", "jobs")
                        .Build();

                    //This will help us use the decryption mechanism from invoker to encrypt user Ids
                    sendMessagejob.JobDataMap.Put("config-DecryptionCallback", new DecryptionHelper(this._decryptionCallback));
                    // The decryption helper and the proxy are stored as objects rather than
                    // strings. All values in this map are looked up by key string, so renaming a
                    // key here breaks any reader that uses the old key.
                    sendMessagejob.JobDataMap.Put("config-Proxy", this._configuration.UserProxy);

                    //Quatrz Trigger - message push scheduler
                    var sendMessagetrigger = TriggerBuilder.Create()
                        .WithIdentity("messageTrigger", "jobs")
                        .StartNow()
                        .WithSimpleSchedule(x => x
                            .WithIntervalInSeconds(SettingHelper.GetMessageSchedulerIntervalInSeconds())
                            .RepeatForever())
                        .Build();

                    //2. Device Profile Job
                    IJobDetail deviceProfilejob = JobBuilder.Create<DeviceProfileJob>()
                        .UsingJobData("setting-FolderPath", SettingHelper.GetFolderPath(_configuration.FolderPath))
                        .UsingJobData("config-ApiKey", _configuration.ApiKey)
                        .WithIdentity("refreshProfile", "jobs")
                        .Build();

                    //Quatrz Trigger - profile refresh scheduler
                    ITrigger deviceProfiletrigger = TriggerBuilder.Create()
                        .WithIdentity("profileTrigger", "jobs")
                        .StartNow()
                        .WithSimpleSchedule(x => x
                            .WithIntervalInSeconds(SettingHelper.GetProfileRefreshIntervalInSeconds())
                            .RepeatForever())
                        .Build();

                    // The listener matches any group, so it sees both jobs. Its exceptions are
                    // forwarded to ExceptionEvent through ExceptionReached, and its reload
                    // requests call LoadProfiles with the path it supplies.
                    var listener = new JobListener();
                    listener.Exception_Reached += ExceptionReached;
                    listener.Reload_Profile += LoadProfiles;
                    // The listener is registered before Start, so the first StartNow firings are
                    // already observed.
                    _scheduler.ListenerManager.AddJobListener(listener, GroupMatcher<JobKey>.AnyGroup());

                    // Both triggers start now and repeat forever at intervals read from
                    // SettingHelper. For example, an interval of 60 runs a job once a minute from
                    // start.
                    _scheduler.ScheduleJob(sendMessagejob, sendMessagetrigger);
                    _scheduler.ScheduleJob(deviceProfilejob, deviceProfiletrigger);

                    // Holds the send job's key, sendMessages in group jobs. ScheduleStop resets it
                    // to null.
                    _sendJobKey = sendMessagejob.Key;

                    // Start comes last in the try block, so any earlier exception leaves the jobs
                    // unscheduled and not running.
                    _scheduler.Start();
                }
            }
            catch (FolderPathException ex)
            {
                // Folder-path failures are passed on to ExceptionEvent subscribers.
                var registrationEventArgs = new ExceptionReachedEventArgs(ex);
                if (ExceptionEvent != null)
                    ExceptionEvent.BeginInvoke(this, registrationEventArgs, null, null);
            }
            catch (Exception ex)
            {
                // Any other failure is only traced and not rethrown, because nothing on the timer
                // thread could catch it.
                Trace.TraceError("Delayed start:" + ex);
            }
        }

        /// <summary>
        /// Stop all the active tasks and shutdown the scheduler to stop the application
        /// </summary>
        public void ScheduleStop()
        {
            // Setting the timer to null lets the next ScheduleStart create a fresh one. Shutting
            // down the scheduler makes the next timer elapse build a new scheduler.
            _startTimer = null;
            _sendJobKey = null;

            _scheduler?.Shutdown();
        }

        /// <summary>
        /// Stops the schedule and releases the static instance, but keeps this object's
        /// configuration and cached profiles.
        /// </summary>
        public void Dispose()
        {
            ScheduleStop();
            _instance = null;
        }

        /// <summary>
        /// Besides stopping the schedule and releasing the singleton, drops the configuration,
        /// callback, profiles and endpoint, so this object can no longer build or send events.
        /// </summary>
        public void Clear()
        {
            ScheduleStop();
            _instance = null;
            _configuration = null;
            _decryptionCallback = null;
            _profile = null;
            _applicationProfile = null;
            _eventhubinfo = null;
        }

        /// <summary>
        /// Runs synchronously on the caller's thread, and build or argument errors reach the
        /// caller.
        /// </summary>
        public void Heartbeat()
        {
            QueueSoftwarePredefinedEvent(SoftwareEventType.HB);
        }

        /// <summary>
        /// Each async variant runs the same work on the thread pool, traces any exception with the
        /// method name and rethrows it to the awaiting caller.
        /// </summary>
        public async Task HeartbeatAsync()
        {
            try
            {
                await Task.Run(() => QueueSoftwarePredefinedEvent(SoftwareEventType.HB));
            }
            catch (Exception ex)
            {
                Trace.TraceError("HeartbeatAsync:" + ex);
                throw;
            }
        }

        public void OneTimePing()
        {
            QueueSoftwarePredefinedEvent(SoftwareEventType.OTP);
        }

        public async Task OneTimePingAsync()
        {
            try
            {
                await Task.Run(() => QueueSoftwarePredefinedEvent(SoftwareEventType.OTP));
            }
            catch (Exception ex)
            {
                Trace.TraceError("OneTimePingAsync:" + ex);
                throw;
            }
        }

        /// <summary>
        /// Sends a counter event that has only a tag. A null or empty tag throws ArgumentException.
        /// </summary>
        public void LogEvent(String eventTag)
        {
            QueueCounterTagEvent(eventTag);
        }

        public async Task LogEventAsync(String eventTag)
        {
            try
            {
                await Task.Run(() => QueueCounterTagEvent(eventTag));
            }
            catch (Exception ex)
            {
                Trace.TraceError("LogEventAsync:" + ex);
                throw;
            }
        }

        /// <summary>
        /// The bool becomes "True" or "False", and the callback is not applied because the
        /// encryption flag stays false.
        /// </summary>
        public void LogEvent(String eventTag, bool eventState)
        {
            QueueMetricEvent(eventTag, eventState.ToString());
        }

        public async Task LogEventAsync(String eventTag, bool eventState)
        {
            try
            {
                await Task.Run(() => QueueMetricEvent(eventTag, eventState.ToString()));
            }
            catch (Exception ex)
            {
                Trace.TraceError("LogEventAsync:" + ex);
                throw;
            }
        }

        /// <summary>
        /// The invariant culture keeps the decimal point fixed, so 1.5 becomes "1.5" even under a
        /// culture that writes "1,5".
        /// </summary>
        public void LogEvent(String eventTag, double eventValue)
        {
            QueueMetricEvent(eventTag, eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public async Task LogEventAsync(String eventTag, double eventValue)
        {
            try
            {
                await Task.Run(() => QueueMetricEvent(eventTag, eventValue.ToString(CultureInfo.InvariantCulture)));
            }
            catch (Exception ex)
            {
                Trace.TraceError("LogEventAsync:" + ex);
                throw;
            }
        }

        /// <summary>
        /// Only this string overload sets the encryption flag, so its value goes through the
        /// callback during validation.
        /// </summary>
        public void LogEvent(String eventTag, String eventValue)
        {
            QueueMetricEvent(eventTag, eventValue, true);
        }

        public async Task LogEventAsync(String eventTag, String eventValue)
        {
            try
            {
                await Task.Run(() => QueueMetricEvent(eventTag, eventValue, true));
            }
            catch (Exception ex)
            {
                Trace.TraceError("LogEventAsync:" + ex);
                throw;
            }
        }

        /// <summary>
        /// Unlike the async version, this variant only traces failures and swallows them.
        /// </summary>
        protected internal void LogEventDdvAlert(string filePath)
        {
            try
            {
                LogDdvEvent(HardwareEventType.DdvAlert, filePath);
            }
            catch (Exception ex)
            {
                Trace.TraceError("LogDdvAlert:" + ex);
            }
        }

        protected internal async Task LogEventDdvAlertAsync(string filePath)
        {
            try
            {
                await Task.Run(() => LogDdvEvent(HardwareEventType.DdvAlert, filePath));
            }
            catch (Exception ex)
            {
                Trace.TraceError("LogDdvAlertAsync:" + ex);
                throw;
            }
        }

        /// <summary>
        /// Same as the alert path but with DdvSummaryDaily. Failures are traced and swallowed here
        /// and rethrown by the async version.
        /// </summary>
        protected internal void LogEventDdvSummary(string filePath)
        {
            try
            {
                LogDdvEvent(HardwareEventType.DdvSummaryDaily, filePath);
            }
            catch (Exception ex)
            {
                Trace.TraceError("LogDdvAlert:" + ex);
            }
        }

        protected internal async Task LogEventDdvSummaryAsync(string filePath)
        {
            try
            {
                await Task.Run(() => LogDdvEvent(HardwareEventType.DdvSummaryDaily, filePath));
            }
            catch (Exception ex)
            {
                Trace.TraceError("LogDdvSummaryAsync:" + ex);
                throw;
            }
        }

        /// <summary>
        /// Each pair's value goes through the callback during validation whenever a callback is
        /// set. No flag is involved.
        /// </summary>
        public void LogEvent(String eventTag, List<KeyValuePair<String, String>> eventValue)
        {
            QueueComplexEvent(eventTag, eventValue);
        }

        public async Task LogEventAsync(String eventTag, List<KeyValuePair<String, String>> eventValue)
        {
            try
            {
                await Task.Run(() => QueueComplexEvent(eventTag, eventValue));
            }
            catch (Exception ex)
            {
                Trace.TraceError("LogEventAsync:" + ex);
                throw;
            }
        }

        /// <summary>
        /// Only HB and OTP are accepted, and any other type throws before the try block.
        /// currentprogress records which step failed, so the trace names it before the exception is
        /// rethrown.
        /// </summary>
        private static string BuildSoftwarePredefinedEvent(SoftwareEventType eventType)
        {
            if ((eventType != SoftwareEventType.HB) && (eventType != SoftwareEventType.OTP))
            {
                throw new ArgumentException("This type of software event is not supported", "eventType");
            }

            var currentprogress = String.Empty;
            var eventJsonData = String.Empty;

            try
            {
                currentprogress = "Get Event profile";
                var ev = new SoftwareEvent(eventType);

                currentprogress = "Get the event JSON";
                return ev.GetEventJson();
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0} - {1}", currentprogress, ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Construction and serialisation errors are traced with the current step and rethrown to
        /// the Queue method.
        /// </summary>
        private String BuildCounterTagEvent(String eventTag)
        {
            if (String.IsNullOrEmpty(eventTag))
            {
                throw new ArgumentException("Custom event tag cannot be empty", "eventTag");
            }

            var currentprogress = String.Empty;
            var tagJsonData = String.Empty;

            try
            {
                currentprogress = "Get Generic event profile";
                var counterEvent = new SoftwareEventCounter(eventTag);

                currentprogress = "Get event json";
                return counterEvent.GetEventJson();
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0} - {1}", currentprogress, ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// The value may be empty. The encryption flag is passed to SoftwareMetricEvent unchanged.
        /// </summary>
        private String BuildMetricEvent(String eventTag, String eventValue, bool isEncryptionSupported = false)
        {
            if (String.IsNullOrEmpty(eventTag))
            {
                throw new ArgumentException("Custom event tag cannot be empty", "eventTag");
            }

            var currentprogress = String.Empty;
            var tagJsonData = String.Empty;
            try
            {
                currentprogress = "Get Generic event profile";
                var metricEvent = new SoftwareMetricEvent(eventTag, eventValue, isEncryptionSupported);

                currentprogress = "Get event json";
                return metricEvent.GetEventJson();
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0} - {1}", currentprogress, ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// The checks run in order: the tag must be present, the list must be non-null with at
        /// least one pair, and no key may be null or empty. Values may be empty. The event is
        /// always built with its flag set to true.
        /// </summary>
        private String BuildComplexEvent(String eventTag, IList<KeyValuePair<string, string>> eventValue)
        {
            if (String.IsNullOrEmpty(eventTag))
            {
                throw new ArgumentException("Event tag cannot be empty", "eventTag");
            }

            if (eventValue == null || eventValue.Count <= 0)
            {
                throw new ArgumentException("Event value cannot be empty", "eventValue");
            }

            if (eventValue.Any(data => String.IsNullOrEmpty(data.Key)))
            {
                throw new ArgumentException("Event value data cannot be empty", "eventValue");
            }

            var currentprogress = String.Empty;
            var tagJsonData = String.Empty;

            try
            {
                currentprogress = "Get Generic event profile";
                var complexEvent = new SoftwareComplexEvent(eventTag, eventValue, true);

                currentprogress = "Get event json";
                return complexEvent.GetEventJson();
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0} - {1}", currentprogress, ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Fallback storage for events that could not be sent, keyed by the API key and the
        /// configured folder path.
        /// </summary>
        private void QueueEvent(String eventJson)
        {
            MessageHelper.QueueEvent(eventJson, Configuration.ApiKey, Configuration.FolderPath);
        }

        /// <summary>
        /// Load, Create and Refresh the device profile information
        /// </summary>
        private void LoadProfiles(string path)
        {
            // The device profile comes from path, then the subfolder for the API key, then the
            // settings file name; for example, C:\Data, S and F give C:\Data\S\F on Windows. A
            // missing file or an unreadable profile causes a new profile to be built and saved at
            // that same path. The device profile is re-read on every call, while the application
            // profile is built once.
            var _isRefreshRequired = true;

            var currentprogress = string.Empty;

            try
            {
                lock (_profileLock)
                {
                    currentprogress = "Build File Paths";
                    var devPath = path
                        + Path.DirectorySeparatorChar
                        + SettingHelper.GetSubFolderName(_configuration.ApiKey)
                        + Path.DirectorySeparatorChar + SettingHelper.GetSettingsFileName();

                    currentprogress = "Get Device Profile";
                    if (FileHelper.FileExists(devPath))
                    {
                        _profile = FileHelper.GetDeviceProfileFromFile(devPath);
                        if (_profile != null)
                        {
                            _isRefreshRequired = false;
                        }
                    }

                    if (_isRefreshRequired)
                    {
                        currentprogress = "Building device profile";
                        // Detect OS, HW and Build Device Profile
                        _profile = MessageHelper.BuildAndSaveProfile(devPath);
                    }

                    currentprogress = "Validate Device Profile";
                    // Throwing here stops SendEvent from building a message with no device.
                    // SendEvent catches the exception and returns false, so the event is queued.
                    if (_profile == null || _profile.Device == null)
                    {
                        throw new Exception("Device Profile is not valid");
                    }

                    // Built only while null, so it lasts until Clear, even across reloads.
                    if (_applicationProfile == null)
                    {
                        currentprogress = "Build Application Profile";
                        // Build Application Profile
                        _applicationProfile = new ApplicationProfile
                        {
                            DeviceApplicationId = MessageHelper.GetDeviceApplicationId(_configuration.ApiKey, path),
                            ApplicationKey = _configuration.ApiKey,
                            ApplicationVersion = _configuration.ApplicationVersion
                        };
                    }

                }
            }
            catch (Exception ex)
            {
                // Traced with the step that failed, then rethrown to SendEvent or to the listener
                // that asked for the reload.
                Trace.TraceError("Load Profiles:{0}|{1}", currentprogress, ex.ToString());
                throw;
            }
        }

        private void LoadEndPointInfo(string path)
        {
            // Returns early when the cached endpoint has not expired and the file's CreatedUtc
            // matches it, which means nothing has changed. An unexpired file value replaces the
            // cache. Otherwise, if the device profile is loaded, a new endpoint is fetched, saved
            // to the file and cached. If neither holds, the cache is left as it was, possibly null
            // or expired.
            var currentprogress = string.Empty;
            EndPointInfo eInfo = null;
            try
            {
                lock (_endPointLock)
                {
                    currentprogress = "Build File Paths";
                    var endPointfilePath = path
                        + Path.DirectorySeparatorChar
                        + SettingHelper.GetSubFolderName(_configuration.ApiKey)
                        + Path.DirectorySeparatorChar + SettingHelper.GetEventHubProfileName();

                    currentprogress = "Read Event Hub Endpoint";
                    if (FileHelper.FileExists(endPointfilePath))
                    {
                        eInfo = FileHelper.GetEndPointInfoFromFile(endPointfilePath);
                        if (_eventhubinfo != null && !_eventhubinfo.HasExpired && eInfo.CreatedUtc == _eventhubinfo.CreatedUtc)
                        {
                            return;
                        }
                    }

                    currentprogress = "Validate Event Hub Endpoint";
                    if (eInfo != null && !eInfo.HasExpired)
                    {
                        _eventhubinfo = eInfo;
                    }
                    //If no File or the data is expired then check for active profile 
                    //and try to refresh the endpoint details
                    else if (_profile != null)
                    {
                        currentprogress = "Get Event Hub Endpoint";
                        // Get new endpoint info
                        eInfo = MessageHelper.GetEventHubEndpoint(Configuration, _profile);
                        FileHelper.SaveEndPointDataFile(endPointfilePath, eInfo);
                        _eventhubinfo = eInfo;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Load EndPointInfo:{0}|{1}", currentprogress, ex.ToString());
                throw;
            }
        }

        private bool SendEvent(string eventJson)
        {
            // Returns false for caught policy, proxy and general failures, and Queue methods then
            // store the event for later. A FolderPathException is reported but leaves succeeded
            // true, so that event is not queued.
            var currentprogress = string.Empty;
            var succeeded = true;

            try
            {
                currentprogress = "Load Shutdown Policy";
                //Check if shutdown policy applies, if so throw error so event is not processed even though it is 
                //queued for re-attempt later. 
                ServicePolicyHelper.LoadShutdownPolicy(SettingHelper.GetFolderPath(Configuration.FolderPath));
                // LoadShutdownPolicy fills the static _shutdownPolicy, and only an unexpired
                // policy blocks sending. Throwing here skips loading, building and sending, and
                // the exception is handled by the catches below.
                if (ServicePolicyHelper._shutdownPolicy != null && !ServicePolicyHelper._shutdownPolicy.HasExpired)
                {
                    throw new ServiceDisabledException(
                        ServicePolicyHelper._shutdownPolicy.ServiceStatusCode,
                        ServicePolicyHelper._shutdownPolicy.ServiceStatusMessage);
                }

                currentprogress = "Load profiles";
                // Trying to get Device Profile and Application Profile
                if (_profile == null || _applicationProfile == null)
                {
                    LoadProfiles(SettingHelper.GetFolderPath(Configuration.FolderPath));
                }

                currentprogress = "Get Eventhub endpoint";
                // Check if the Event Hub End Point has been received from the service
                // If not, query for the End Point from service
                if (EventHubInfo == null || EventHubInfo.HasExpired)
                {
                    LoadEndPointInfo(SettingHelper.GetFolderPath(Configuration.FolderPath));
                }

                currentprogress = "Build Eventhub message";
                // Format the message to be sent as a JsonString to Event Hub
                var formattedEventJson = MessageHelper.BuildMessage(eventJson, _profile.Device, _applicationProfile, new DecryptionHelper(_decryptionCallback));

                currentprogress = "Send Event";
                //Send the message to the Event Hub
                succeeded = MessageHelper.SendEvent(Configuration, EventHubInfo, formattedEventJson);
            }
            catch (FolderPathException fex)
            {
                // The event is reported, but succeeded stays true.
                Trace.TraceError("Send Event:{0}|{1}", currentprogress, fex);
                var registrationEventArgs = new ExceptionReachedEventArgs(fex);
                ExceptionEvent?.BeginInvoke(this, registrationEventArgs, null, null);
            }
            catch (ServicePolicyException spe)
            {
                Trace.TraceError("Send Event:{0}|{1}", currentprogress, spe);
                var registrationEventArgs = new ExceptionReachedEventArgs(spe);
                ExceptionEvent?.BeginInvoke(this, registrationEventArgs, null, null);
                succeeded = false;
            }
            catch (ProxySettingException pse)
            {
                Trace.TraceError("Send Event:{0}|{1}", currentprogress, pse);
                var registrationEventArgs = new ExceptionReachedEventArgs(pse);
                ExceptionEvent?.BeginInvoke(this, registrationEventArgs, null, null);
                succeeded = false;
            }
            catch (Exception ex)
            {
                // Only traced, with no event raised, and the message is queued by the caller.
                Trace.TraceError("Send Event:{0}", ex.ToString());
                succeeded = false;
            }

            return succeeded;
        }

        /// <summary>
        /// Build errors, including an unsupported type, propagate to the caller, because the catch
        /// only rethrows.
        /// </summary>
        private void QueueSoftwarePredefinedEvent(SoftwareEventType eventType)
        {
            try
            {
                var ev = BuildSoftwarePredefinedEvent(eventType);
                if (!SendEvent(ev))
                {
                    QueueEvent(ev);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The built JSON is checked with Utility.ValidateJson. On failure nothing is sent or
        /// queued, and an ArgumentException wraps a JsonException.
        /// </summary>
        private void QueueCounterTagEvent(String eventTag)
        {
            var ev = BuildCounterTagEvent(eventTag);

            if (Utility.ValidateJson(ev))
            {
                if (!SendEvent(ev))
                {
                    QueueEvent(ev);
                }
            }
            else
            {
                throw new ArgumentException("Unable to process the event.", new Newtonsoft.Json.JsonException("Unable to serialize the given inputs"));
            }
        }

        /// <summary>
        /// Null or whitespace values are validated as an empty string. Validation uses the
        /// callback's output only when both the flag and a callback are present, but
        /// BuildMetricEvent still receives the original value with the flag.
        /// </summary>
        private void QueueMetricEvent(String eventTag, String eventValue, bool isEncryptionSupported = false)
        {
            string encryptedEventValue = String.Empty;
            if (!String.IsNullOrWhiteSpace(eventValue))
            {
                encryptedEventValue = (_decryptionCallback != null && isEncryptionSupported) ? _decryptionCallback.Invoke(eventValue) : eventValue;
            }

            bool encryptionValidationStatus = MessageHelper.ValidateJsonInputs(eventTag, encryptedEventValue);

            if (encryptionValidationStatus)
            {
                var ev = BuildMetricEvent(eventTag, eventValue, isEncryptionSupported);
                if (!SendEvent(ev))
                {
                    QueueEvent(ev);
                }
            }
            else
            {
                throw new ArgumentException("Unable to process the event.", new Newtonsoft.Json.JsonException("Unable to serialize the given inputs"));
            }
        }

        private void QueueComplexEvent(String eventTag, IList<KeyValuePair<string, string>> eventValue)
        {
            // The array holds the tag followed by alternating keys and values, so it has 2n+1
            // slots. For example, two pairs give five slots: tag, k1, v1, k2, v2. The values are
            // callback output where a callback is set, or an empty string for blank values.
            string[] encryptionValues = new string[(eventValue.Count * 2) + 1];
            encryptionValues[0] = eventTag;
            int i = 1;
            foreach (var event_value in eventValue)
            {
                string encryptedEventValue = String.Empty;
                encryptionValues[i] = event_value.Key;
                i++;
                if (!String.IsNullOrWhiteSpace(event_value.Value))
                {
                    encryptedEventValue = _decryptionCallback == null ? event_value.Value
                        : _decryptionCallback.Invoke(event_value.Value);
                }
                encryptionValues[i] = encryptedEventValue;
                i++;
            }
            // On a validation failure nothing is sent or queued, and an ArgumentException is
            // thrown.
            bool encryptionValidationStatus = MessageHelper.ValidateJsonInputs(encryptionValues);

            if (encryptionValidationStatus)
            {
                var ev = BuildComplexEvent(eventTag, eventValue);
                if (!SendEvent(ev))
                {
                    QueueEvent(ev);
                }
            }
            else
            {
                throw new ArgumentException("Unable to process the event.", new Newtonsoft.Json.JsonException("Unable to serialize the given inputs"));
            }
        }

        /// <summary>
        /// Forwards the listener's exceptions while keeping the listener as the sender.
        /// </summary>
        private void ExceptionReached(object sender, ExceptionReachedEventArgs e)
        {
            if (ExceptionEvent != null)
                ExceptionEvent.BeginInvoke(sender, e, null, null);
        }

        /// <summary>
        /// Only DdvAlert and DdvSummaryDaily are accepted. The compressed bytes go into
        /// HardwareDdvEvent, which produces the JSON.
        /// </summary>
        private static string BuildHardwarePredefinedEvent(HardwareEventType eventType, byte[] eventDataCompresseBytes)
        {
            if ((eventType != HardwareEventType.DdvAlert) && (eventType != HardwareEventType.DdvSummaryDaily))
            {
                throw new ArgumentException("This type of hardware event is not supported", "eventType");
            }

            var currentprogress = String.Empty;
            var eventJsonData = String.Empty;

            try
            {
                currentprogress = "Get Event profile";
                var ev = new HardwareDdvEvent(eventType, eventDataCompresseBytes);

                currentprogress = "Get the event JSON";
                return ev.GetEventJson();
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0} - {1}", currentprogress, ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Uses the same send-first, queue-on-failure rule as the other event kinds.
        /// </summary>
        private void QueueDdvEvent(HardwareEventType eventType, byte[] eventDataCompressedBytes)
        {
            var ev = BuildHardwarePredefinedEvent(eventType, eventDataCompressedBytes);

            if (!SendEvent(ev))
            {
                QueueEvent(ev);
            }
        }

        /// <summary>
        /// Reading and compressing the file is left to MessageHelper.CompressXmlFile.
        /// </summary>
        private byte[] GetCompressedXmlContent(string filePath)
        {
            return MessageHelper.CompressXmlFile(filePath);
        }

        /// <summary>
        /// A null compression result ends the call quietly, with nothing sent, queued or thrown.
        /// </summary>
        private void LogDdvEvent(HardwareEventType eventType, String filePath)
        {
            byte[] xmlContent = GetCompressedXmlContent(filePath);
            if (xmlContent != null)
            {
                QueueDdvEvent(eventType, xmlContent);
            }
        }
    }
}
