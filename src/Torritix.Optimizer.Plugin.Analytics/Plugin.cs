namespace RalveZa.Plugin.Analytics
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Torritix.Obviria.Configuration;
    using Torritix.Obviria.Logger;
    using Torritix.Client.Framework.Agent;
    using Torritix.Enterprise.Client.Framework;
    using Torritix.Enterprise.Client.Framework.Scheduler;
    using Torritix.Enterprise.Client.Framework.Settings;
    using RalveZa.Contract;
    using RalveZa.Contract.Analytics;
    using RalveZa.Contract.Common;
    using RalveZa.Contract.Toast;
    using Timer = System.Timers.Timer;

    /// <summary>
    /// The Plugin instance that will be loaded by the Host.
    /// </summary>
    [PluginInfo(Name = "Analytics", Version = "1.0", Id = "0CE9DE97-9975-456E-BAC0-BFF062ABE25F", Description = "Analytics Plugin.")]
    public sealed class Analytics : Plugin<Analytics>, IAnalytics
    {
        /// <summary>
        /// The log instance to use for logging.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(Analytics));

        /// <summary>
        /// The initialize timer. The DDV resource is not ready after Surrogate starts, need to Initialize at first
        /// </summary>
        private Timer _InitializeTimer = null;

        /// <summary>
        /// Wrapper to call DDV SDK.
        /// </summary>
        private readonly IDdvWrapper _DdvWrapper;

        // The event id for workload progress event
        private const int _WorkloadProgressEventId = 3951;

        // The event id for system proress event
        private const int _SystemProgressEventId = 3952;

        // Two minutes progress update event period
        // one analysis round takes one hour
        // thus the progress increase will be < 0.04
        // progress: 98% is enough no need to smaller
        private const int _ProgressUpdatePeriodInMinutes = 2;

        // FriendlyName for workload analysis progress bar toast
        internal const string AnalysisWorkloadProgressingToastFriendlyName = "AnalysisWorkloadProgressing";

        // FriendlyName for system analysis progrress bar toast
        internal const string SystemAnalysisProgressingToastFriendlyName = "SystemAnalysisProgressing";
        
        // Workload analysis button label
        private const string Analytics_RunningWorkloadAnalysisReport = "Analytics_RunningWorkloadAnalysisReport";
        
        // System analysis button label
        private const string Analytics_RunningSystemAnalysisReport = "Analytics_RunningSystemAnalysisReport";
       
        // Stop analysis button label
        private const string Analytics_StopReport_Button = "Analytics_StopReport_Button";

        // Title for workload analysis
        private const string Analytics_WorkloadAnalysis_Title = "Analytics_WorkloadAnalysis_Title";

        // Title for system analysis
        private const string Analytics_SystemAnalysis_Title = "Analytics_SystemAnalysis_Title";

        // Progress baar description
        private const string Analytics_Running_Description = "Analytics_Running_Description";

        /// <summary>
        /// Initializes a new instance of the <see cref="Analytics"/> class.
        /// The VersionInfo for this plugin has to come from somewhere. You can supply that mapping, or any other startup information, to the Plugin base-class and it can provide it back to you by calling the Context method.
        /// </summary>
        /// <param name="agent">This is the reference to the host object that is passed to Plugins on construction.</param>
        [ExcludeFromCodeCoverage]
        public Analytics(IAgent agent) : this(agent, DdvWrapper.Instance)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Analytics" /> class.
        /// </summary>
        /// <param name="agent">The agent.</param>
        /// <param name="ddvWrapper">The DdvWrapper.</param>
        [ExcludeFromCodeCoverage]
        internal Analytics(IAgent agent, IDdvWrapper ddvWrapper) : base(agent)
        {
            _DdvWrapper = ddvWrapper;
        }

        /// <summary>
        /// The Plugin classes should always include a factory for creating the settings handlers for this plugin.
        /// </summary>
        /// <returns>The static settings handling object for Analytics</returns>
        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new SettingsRequestHandler[] { new StaticSettingsHandler<Settings>(/* supportsCommit */ true) };
        }

        /// <summary>
        /// Called when the plugin loader instantiates this plugin instance and assigns it to the available host instances, the PluginLoader will call this routine when the Host signals that the environment is ready for use.
        /// </summary>
        protected override void OnActivate()
        {
            PluginSettings.ValueChanged += PluginSettings_ValueChanged;

            // Register ProgressUpdate when plugin is activated
            // in case progress update event is lost when plugin is de-activated
            if (Scheduler != null)
            {
                Scheduler.EventExpired += ProgressUpdate;
            }

            // Withdraw progress bar toast left due to DCA crashes when plugin is active
            WithdrawReportCompleteToast(AnalysisWorkloadProgressingToastFriendlyName);

            // Resume system analyis if system analysis settings are not finished
            // with the help of persistent task scheduler
            ResumeSystemAnalysis();
        }

        /// <summary>
        /// Called when the Plugin Manager is trying to deactivate the plugin. This may happen when the environment is shutting down or when the plugin is being disabled by configuration.
        /// </summary>
        protected override void OnDeactivate()
        {
            PluginSettings.ValueChanged -= PluginSettings_ValueChanged;
            
            // Unregister ProgressUpdate when plugin is deactivated
            if (Scheduler != null)
            {
                Scheduler.EventExpired -= ProgressUpdate;
            }

            // Stop workload and system analysis when plugin is deactivated, 
            // Because when plugin is deactivated, those analysis progress toasts are oboslete.
            StopWorkloadAnalysis();
            PauseSystemAnalysis();
        }

        /// <summary>
        /// Called by the Plugin Manager when the plugin instance is being shutdown. This is typically at the time the Host is going to unload but can also be called if the plugin fails to import correctly.
        /// </summary>
        protected override void OnStop()
        {
            // Stop workload and system analysis when plugin is stopped
            StopWorkloadAnalysis();
            PauseSystemAnalysis();

            // Dispose the timer if it is still running
            _InitializeTimer?.Dispose();
        }

        /// <summary>
        /// Called by the Plugin Action handler when a user clicks on an action from a toast
        /// </summary>
        protected override void OnUserAction(ActionInfo actionInfo)
        {
            if (!Enum.TryParse(actionInfo.Action, out ReportProgressBarToastAction action))
            {
                return;
            }

            if (action == ReportProgressBarToastAction.StopWorkloadAnalysis)
            {
                _Logger.Info("User click stop button on toast to stop workload analysis");
                StopWorkloadAnalysis();
                return;
            }

            if (action == ReportProgressBarToastAction.StopSystemAnalysis)
            {
                _Logger.Info("User click stop button on toast to stop system analysis");
                StopSystemAnalysis();
            }
        }

        /// <summary>
        /// Get DDV related status
        /// </summary>
        /// <returns> DDV status</returns>
        public DdvStatus GetDdvStatus()
        {
            if (!_DdvWrapper.IsInstalled())
            {
                return DdvStatus.UnInstalled;
            }
            
            // In most cases IsInitialized api will return true after DCA starts
            // The NotInitialized status will only be seen if DCA crash and plugin is reloaded
            // In this scenario enable _InitializeTimer to check Initialized status periodically
            // And send "AnalyticsDataChanged" toast to trigger UI refresh when DDV is initialized
            if (!_DdvWrapper.IsInitialized())
            {
                if (_InitializeTimer == null)
                {
                    _InitializeTimer = new Timer { Interval = 2000 };
                    _InitializeTimer.Elapsed += InitializeTimedEvent;
                    _InitializeTimer.AutoReset = true;
                    _InitializeTimer.Enabled = true;
                }

                return DdvStatus.UnInitialized;
            }

            return DdvStatus.Normal;
        }

        /// <summary>
        /// Called when the Initialize timer event elasped
        /// </summary>
        /// <param name="source">The event source</param>
        /// <param name="e">The Events</param>
        private void InitializeTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            if (_DdvWrapper.IsInitialized())
            {
                _InitializeTimer.Enabled = false;

                // AnalyticsDataChanged event will trigger the CQ UI refresh
                AnalyticsStatusDataChange();
            }
        }

        /// <summary>
        /// Starts the workload analysis
        /// </summary>
        /// <param name="duration">The workload analysis duration time in hours</param>
        public void StartWorkloadAnalysis(uint duration)
        {
            if (IsWorkloadAnalysisRunning())
            {
                return;
            }

            // Remove old report in registry
            _DdvWrapper.DeleteWorkloadReport();

            // Record start timestamp to plugin config
            DateTime start = DateTime.Now;
            Settings.WorkloadAnalysis.StartTime.Value = start;
            Settings.WorkloadAnalysis.EndTime.Value = DateTime.MaxValue;
            Settings.WorkloadAnalysis.Duration.Value = duration;

            _Logger.Info($"Workload analysis starts for {duration} hours at {start}");

            // Withdraw old workload analysis progress bar toast if existed
            WithdrawReportCompleteToast(AnalysisWorkloadProgressingToastFriendlyName);

            // Enable DDV tracing
            EnableDdvTracing(ReportType.Workload);

            // Send new progress bar toast when start data collection
            SendProgressBarToastOrUpdate(ReportType.Workload, 0, isUpdate: false);
        }

        /// <summary>
        /// Cancels the workload analysis.
        /// </summary>
        public void StopWorkloadAnalysis()
        {
            if (!IsWorkloadAnalysisRunning())
            {
                return;
            }

            // Disable workload report
            DisableDdvTracing(ReportType.Workload);

            // Withdraw progress bar toast associcated with workload analysis
            WithdrawReportCompleteToast(AnalysisWorkloadProgressingToastFriendlyName);

            _Logger.Info("Workload analysis is stopped");
        }

        /// <summary>
        /// Determine if the workload analysis is runing.
        /// </summary>
        /// <returns><see langword="true"/> if workload analysis is already running; otherwise <see langword="false"/></returns>
        public bool IsWorkloadAnalysisRunning()
        {
            return _DdvWrapper.IsWorkloadProcessing();
        }

        /// <summary>
        /// Starts the system analysis.
        /// </summary>
        /// <param name="frequency">Interval hours.</param>
        /// <param name="reportCount">Total report count.</param>
        public void StartSystemAnalysis(uint frequency, uint reportCount)
        {
            if (IsSystemAnalysisRunning())
            {
                return;
            }

            // Remove old report in registry
            _DdvWrapper.DeleteSystemReports();

            // Record start timestamp to plugin config
            DateTime start = DateTime.Now;
            Settings.SystemAnalysis.StartTime.Value = start;
            Settings.SystemAnalysis.EndTime.Value = DateTime.MaxValue;
            Settings.SystemAnalysis.ReportCount.Value = reportCount;
            Settings.SystemAnalysis.GeneratedReportCount.Value = 0;
            Settings.SystemAnalysis.ReportFrequency.Value = frequency;

            _Logger.Info($"System analysis starts for {reportCount} reports with {frequency} hours frequency at {start}");

            // Withdraw old system analysis progress bar toast if existed
            WithdrawReportCompleteToast(SystemAnalysisProgressingToastFriendlyName);

            // Enable DDV tracing
            EnableDdvTracing(ReportType.System);

            // Send progress bar toast when start system analysis
            SendProgressBarToastOrUpdate(ReportType.System, 0, isUpdate: false);
        }

        /// <summary>
        /// Stops the system analysis.
        /// </summary>
        public void StopSystemAnalysis()
        {
            if (!IsSystemAnalysisRunning())
            {
                return;
            }

            // Disable system analysis
            DisableDdvTracing(ReportType.System);

            // Withdraw progress bar toast associated with system analysis
            WithdrawReportCompleteToast(SystemAnalysisProgressingToastFriendlyName);

            _Logger.Info("System analysis is stopped");
        }

        /// <summary>
        /// Pause the system analysis
        /// </summary>
        private void PauseSystemAnalysis()
        {
            if (!IsSystemAnalysisRunning())
            {
                return;
            }

            _DdvWrapper.DisableTracing(ReportType.System, true).Wait();

            _Logger.Info("System analysis is paused");
        }

        /// <summary>
        /// Determine if the system analysis is runing.
        /// </summary>
        /// <returns><see langword="true"/> if system analysis is already running; otherwise <see langword="false"/></returns>
        public bool IsSystemAnalysisRunning()
        {
            return _DdvWrapper.IsSystemProcessing();
        }

        /// <summary>
        /// Gets all processor information.
        /// </summary>
        /// <returns>Processor information.</returns>
        public ProcessorInformation GetAllProcessorInformation()
        {
            // Name of the processor
            string name;

            // Number of sockets on the system
            int socketCount;

            // Number of cores on the system
            int coreCount;

            // Flag indicating whether hyper-threading is enabled
            bool hyperThreadingEnabled;

            // Size of L1 cache
            uint l1CacheSize;

            // Size of L2 cache
            uint l2CacheSize;

            // Size of L3 cache
            uint l3CacheSize;

            // Number of logical processors
            int logicalProcessorCount;

            _DdvWrapper.GetAllProcessorInformation(out name, out socketCount, out coreCount, out hyperThreadingEnabled, out l1CacheSize, out l2CacheSize, out l3CacheSize, out logicalProcessorCount);

            ProcessorInformation processorInformation = new ProcessorInformation();
            processorInformation.Name = name;
            processorInformation.SocketCount = socketCount;
            processorInformation.CoreCount = coreCount;
            processorInformation.HyperThreadingEnabled = hyperThreadingEnabled;
            processorInformation.L1CacheSize = l1CacheSize;
            processorInformation.L2CacheSize = l2CacheSize;
            processorInformation.L3CacheSize = l3CacheSize;
            processorInformation.LogicalProcessorCount = logicalProcessorCount;

            return processorInformation;
        }

        /// <summary>
        /// Gets the system information.
        /// </summary>
        /// <returns>System information.</returns>
        public SystemInformation GetSystemInformation()
        {
            // The name of the system
            string systemName;

            // The Torritix service tag of the system
            string serviceTag;

            // The processor of the system
            string processor;

            // The memory of the system including size, speed, number, and type
            string memory;

            // The graphic card of the system
            string graphics;

            // The display of the system
            string display;

            // The disk of the system
            string disk;

            // The network adapter of the system
            string network;

            _DdvWrapper.GetSystemInformation(out systemName, out serviceTag, out processor, out memory, out graphics, out display, out disk, out network);

            SystemInformation systemInformation = new SystemInformation();
            systemInformation.SystemName = systemName;
            systemInformation.ServiceTag = serviceTag;
            systemInformation.Processor = processor;
            systemInformation.Memory = memory;
            systemInformation.Graphics = graphics;
            systemInformation.Display = display;
            systemInformation.Disk = disk;
            systemInformation.Network = network;

            return systemInformation;
        }

        /// <summary>
        /// Gets the workload report.
        /// <returns>The workload report full path</returns>
        /// </summary>
        public string GetWorkloadReport()
        {
            return _DdvWrapper.GetWorkloadReport();
        }

        /// <summary>
        /// Gets the system reports.
        /// </summary>
        /// <returns>The system reports.</returns>
        public List<SystemReport> GetSystemReports()
        {
            return _DdvWrapper.GetSystemReports();
        }

        /// <summary>
        /// Gets the workload analysis information.
        /// </summary>
        /// <returns>The workload analysis information.</returns>
        public WorkloadAnalysisInfo GetWorkloadAnalysisInfo()
        {
            return new WorkloadAnalysisInfo(
                (uint)Settings.WorkloadAnalysis.Duration.Value,
                (DateTime)Settings.WorkloadAnalysis.StartTime.Value,
                (DateTime)Settings.WorkloadAnalysis.EndTime.Value);
        }

        /// <summary>
        /// Gets the system analysis information.
        /// </summary>
        /// <returns>The system analysis information.</returns>
        public SystemAnalysisInfo GetSystemAnalysisInfo()
        {
            return new SystemAnalysisInfo(
                (uint)Settings.SystemAnalysis.ReportFrequency.Value,
                (uint)Settings.SystemAnalysis.ReportCount.Value,
                (uint)Settings.SystemAnalysis.GeneratedReportCount.Value,
                (DateTime)Settings.SystemAnalysis.StartTime.Value,
                (DateTime)Settings.SystemAnalysis.EndTime.Value);
        }

        /// <summary>
        /// plugin config value changed event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event</param>
        private void PluginSettings_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            switch (e.Name.LastPart)
            {
                case nameof(RalveZa.Plugin.Analytics.Settings.State):
                    bool isSettingEnabled;
                    if (bool.TryParse(e.ValueTo.ToString(), out isSettingEnabled) && (false == isSettingEnabled))
                    {
                        // Stop workload and system analysis when settings disabled
                        StopWorkloadAnalysis();
                        StopSystemAnalysis();
                    }
                    break;

                default:
                    _Logger.Error($"{nameof(PluginSettings_ValueChanged)}: {e.Name} is not the setting item of Analytics");
                    break;
            }

            // AnalyticsDataChanged event will trigger the CQ UI refresh
            AnalyticsStatusDataChange();
        }

        /// <summary>
        /// Enable the DDV tracing
        /// </summary>
        /// <param name="type">The report type</param>
        private void EnableDdvTracing(ReportType type)
        {
            _DdvWrapper.EnableTracing(type, UpdatePluginState);

            // It is assuemed the EnableTracing should always be successful
            // Although in real scenario follwing assume is not absolutely true
            // The assume is kept for UI component easy to use.
            PluginStateInfo = PluginStateInfo.Busy;
            RegisterReportProgressEvent(type);
        }

        /// <summary>
        /// Disable the DDV tracing
        /// </summary>
        /// <param name="type">The report type</param>
        private void DisableDdvTracing(ReportType type)
        {
            int eventId = type == ReportType.Workload ? _WorkloadProgressEventId : _SystemProgressEventId;
            if (IsProgressEventRegistered(eventId))
            {
                Scheduler.UnregisterEvent(eventId);
            }

            _DdvWrapper.DisableTracing(type, false).Wait();

            UpdatePluginState();
        }

        /// <summary>
        /// Update plugin state if there is any analysis going on
        /// </summary>
        private void UpdatePluginState()
        {
            PluginStateInfo =
                IsSystemAnalysisRunning() || IsWorkloadAnalysisRunning() ?
                PluginStateInfo.Busy :
                PluginStateInfo.Active;
            
            AnalyticsStatusDataChange();
        }

        /// <summary>
        /// Sends the analytics status data changes.
        /// </summary>
        private void AnalyticsStatusDataChange()
        {
            GenericToastTemplate dataChange = new GenericToastTemplate(
                Guid.NewGuid(),
                friendlyName: "AnalyticsDataChanged",
                contract: nameof(IAnalytics),
                title: null,
                description: null,
                isWithdrawal: false);

            IToast toast = CommandRouter?.Get<IToast>();
            if (toast != null)
            {
                ToastNotificationModel toastNotificationModel = dataChange.ToToast();
                toast.Add(toastNotificationModel);
            }
        }

        /// <summary>
        /// Resume the system analysis if it is not finished
        /// </summary>
        private void ResumeSystemAnalysis()
        {
            var reportCount = RalveZa.Plugin.Analytics.Settings.SystemAnalysis.ReportCount.GetValue();
            var generatedReportCount = RalveZa.Plugin.Analytics.Settings.SystemAnalysis.GeneratedReportCount.GetValue();
            if (reportCount != generatedReportCount)
            {
                EnableDdvTracing(ReportType.System);
            }
        }

        /// <summary>
        /// Update the progress bar for analysis
        /// </summary>
        /// <param name="source">The event source</param>
        /// <param name="e">Progress Update Event</param>
        private void ProgressUpdate(object source, PluginSchedulerEventArgs e)
        {
            if (e.ScheduledEvent.EventID != _WorkloadProgressEventId && e.ScheduledEvent.EventID != _SystemProgressEventId)
            {
                return;
            }

            if (e.ScheduledEvent.EventID == _WorkloadProgressEventId && !IsWorkloadAnalysisRunning())
            {
                return;
            }

            if (e.ScheduledEvent.EventID == _SystemProgressEventId && !IsSystemAnalysisRunning())
            {
                return;
            }

            ReportType reportType = e.ScheduledEvent.EventID == _WorkloadProgressEventId ? ReportType.Workload : ReportType.System;

            // Calculate progress based on settings info
            // And send progress bar update toast
            if (reportType == ReportType.Workload)
            {
                double totalSecond = TimeSpan.FromHours(Convert.ToDouble(Settings.WorkloadAnalysis.Duration.Value)).TotalSeconds;
                double passedSeconds = (DateTime.Now - Settings.WorkloadAnalysis.StartTime.Value).TotalSeconds;

                double progressValue = RoundingDown(passedSeconds / totalSecond);

                SendProgressBarToastOrUpdate(reportType, progressValue, isUpdate: true);
            }
            else
            {
                double totalSecond = TimeSpan.FromHours(Convert.ToDouble(Settings.SystemAnalysis.ReportCount.Value * Settings.SystemAnalysis.ReportFrequency.Value)).TotalSeconds;
                double passedSeconds = (DateTime.Now - Settings.SystemAnalysis.StartTime.Value).TotalSeconds;

                double progressValue = RoundingDown(passedSeconds / totalSecond);

                SendProgressBarToastOrUpdate(reportType, progressValue, isUpdate: true);
            }

            // Register next progress update period
            RegisterReportProgressEvent(reportType);
        }
            
        /// <summary>
        /// Make sure the value is no greater than 0.99 and rounding down 
        /// </summary>
        /// <param name="toBeRounded">The value to be checked</param>
        /// <returns></returns>
        private double RoundingDown(double toBeRounded)
        {
            double temp = toBeRounded * 100;
            toBeRounded = Math.Floor(temp);
            temp = toBeRounded / 100;
            if (temp > 0.99)
            {
                temp = 0.99;
            }

            return temp;
        }

        /// <summary>
        /// Register progress update event
        /// </summary>
        /// <param name="reportType">The report type</param>
        private void RegisterReportProgressEvent(ReportType reportType)
        {
            if (Scheduler == null)
            {
                return;
            }

            if (reportType != ReportType.Workload && reportType != ReportType.System)
            {
                return;
            }

            int eventId = reportType == ReportType.Workload ? _WorkloadProgressEventId : _SystemProgressEventId;
            if (IsProgressEventRegistered(eventId))
            {
                Scheduler.UnregisterEvent(eventId);
            }

            Scheduler.RegisterOneTimeEvent(eventId, DateTime.Now.AddMinutes(_ProgressUpdatePeriodInMinutes));
        }

        /// <summary>
        /// Is the progress update event register 
        /// </summary>
        /// <param name="targetEventId">The target event ID</param>
        /// <returns>true if registered; otherwise false</returns>
        private bool IsProgressEventRegistered(int targetEventId)
        {
            if (Scheduler == null)
            {
                return false;
            }

            return Scheduler.GetEvents().Select(x => x.EventID).Contains(targetEventId);
        }

        /// <summary>
        /// Send progress bar toast or update progress bar toast for given report type
        /// </summary>
        /// <param name="reportType">The report type</param>
        /// <param name="progressValue">The progress value</param>
        /// <param name="isUpdate">is update existed progress bar toast or send a new progress bar toast</param>
        private void SendProgressBarToastOrUpdate(ReportType reportType, double progressValue, bool isUpdate)
        {
            if (progressValue < 0 || progressValue > 1)
            {
                return;
            }

            // Get information for specifid report type
            string friendlyName =  reportType == ReportType.Workload ? AnalysisWorkloadProgressingToastFriendlyName : SystemAnalysisProgressingToastFriendlyName;
            string buttonLabel = reportType == ReportType.Workload ? Analytics_RunningWorkloadAnalysisReport : Analytics_RunningSystemAnalysisReport;
            string title = string.Empty; // Initial title should match the one UI component triggered, then the following toast will always have same title
            string action = reportType == ReportType.Workload ? ReportProgressBarToastAction.StopWorkloadAnalysis.ToString() : ReportProgressBarToastAction.StopSystemAnalysis.ToString();
            string actionLabel = Analytics_StopReport_Button;  // Stop
            string icon = /* The icon of task manager */ string.Empty;
            string placeholderString /* use for message if the value has been set will be use */ = Analytics_Running_Description;

            // Send/update progress bar toast
            ProgressBarToastTemplate progressBarToastTemplate = new ProgressBarToastTemplate(
                Guid.NewGuid(),
                friendlyName,
                nameof(IAnalytics),
                buttonLabel,
                title,
                isUpdate ? ToastProgressBarState.Updating : ToastProgressBarState.Display,
                action,
                actionLabel,
                icon,
                placeholderString,
                progressValue,
                null);

            IToast toast = CommandRouter.Get<IToast>();
            ToastNotificationModel toastNotificationModel = progressBarToastTemplate.ToToast();
            toast.Add(toastNotificationModel);
        }

        /// <summary>
        /// Withdraw a report complete toast if it exists.
        /// </summary>
        /// <param name="friendlyName">The friendly name of the Toast.</param>
        private void WithdrawReportCompleteToast(string friendlyName)
        {
            Instance.CommandRouter.Get<IToast>().RemoveToastFromActionCenterByFriendlyName(friendlyName);
        }
    }
}
