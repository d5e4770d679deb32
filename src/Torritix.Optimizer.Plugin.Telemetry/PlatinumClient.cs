using Torritix.Obviria;
using Torritix.Obviria.FrameworkCore.Net;
using Torritix.Obviria.Logger;
using Torritix.Pla.P1.MessageClient;
using Torritix.Pla.P1.MessageClient.Exceptions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalveZa.Plugin.Telemetry
{
    /// <summary>
    /// Facade for Platinum client.
    /// </summary>
    internal static class PlatinumClient
    {
        /// <summary>
        /// Timeout value in seconds.
        /// </summary>
        private const int TIMEOUT_SECONDS = 60;

        /// <summary>
        /// Logger instance.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PlatinumClient));

        /// <summary>
        /// Selects proxy.
        /// </summary>
        private static readonly Func<Uri, System.Net.IWebProxy> _SelectProxy = Proxy.AutoSelect;

        /// <summary>
        /// Platinum client.
        /// </summary>
        private static QueueMessageClient _Client;

        /// <summary>
        /// Creation method.
        /// </summary>
        private static readonly Func<MessageClientConfiguration, Func<string, string>, QueueMessageClient> _GetInstance = QueueMessageClient.GetInstance;

        /// <summary>
        /// Platinum configuration.
        /// </summary>
        private static MessageClientConfiguration _Configuration;

        /// <summary>
        /// Reference to exception handler.
        /// </summary>
        private static QueueMessageClient.ExceptionEventHandler _ExceptionHandler;

        /// <summary>
        /// Gets or sets a value indicating whether it will use proxies.
        /// </summary>
        public static bool UseProxy { get; set; } = true;

        /// <summary>
        /// Starts sending data to Platinum.
        /// </summary>
        private static readonly Action Start = () =>
        {
            // Start, Stop and Dispose do nothing when Restart's factory returned no client or
            // Initialize never ran.
            if (_Client == null)
            {
                return;
            }

            _Client.ScheduleStart();
        };

        /// <summary>
        /// Stops sending data to Platinum.
        /// </summary>
        private static readonly Action Stop = () =>
        {
            if (_Client == null)
            {
                return;
            }

            // Clear follows ScheduleStop so the client's pending data is dropped along with its
            // schedule.
            _Client.ScheduleStop();
            _Client.Clear();
        };

        /// <summary>
        /// Disposes platinum instance.
        /// </summary>
        public static readonly Action Dispose = () =>
        {
            if (_Client == null)
            {
                return;
            }

            _Client.ScheduleStop();
            _Client.Clear();
            _Client.Dispose();
        };

        /// <summary>
        /// Log an event with only a tag.
        /// </summary>
        public static Func<string, Task> LogEventAsync = async (tag) =>
        {
            // The logging delegates have no null guard, so call them only after Initialize has set
            // _Client.
            await _Client.LogEventAsync(tag).ConfigureAwait(false);
        };

        /// <summary>
        /// Log an event with key-value pair list.
        /// </summary>
        public static Func<string, List<KeyValuePair<string, string>>, Task> LogEventWithKeyValueAsync = async (tag, pairs) =>
        {
            await _Client.LogEventAsync(tag, pairs).ConfigureAwait(false);
        };

        /// <summary>
        /// Log event with boolean value.
        /// </summary>
        public static Func<string, bool, Task> LogEventWithStateAsync = async (tag, state) =>
        {
            await _Client.LogEventAsync(tag, state).ConfigureAwait(false);
        };

        /// <summary>
        /// Log event with string value.
        /// </summary>
        public static Func<string, string, Task> LogEventWithStringValueAsync = async (tag, value) =>
        {
            await _Client.LogEventAsync(tag, value).ConfigureAwait(false);
        };

        /// <summary>
        /// Log event with double value.
        /// </summary>
        public static Func<string, double, Task> LogEventWithDoubleValueAsync = async (tag, value) =>
        {
            await _Client.LogEventAsync(tag, value).ConfigureAwait(false);
        };

        /// <summary>
        /// Performs a one time ping to Platinum.
        /// </summary>
        public static Func<Task> OneTimePingAsync = async () =>
        {
            await _Client.OneTimePingAsync().ConfigureAwait(false);
        };

        /// <summary>
        /// Ping the server to appear alive.
        /// </summary>
        public static Func<Task> HeartbeatAsync = async () =>
        {
            await _Client.HeartbeatAsync().ConfigureAwait(false);
        };

        /// <summary>
        /// Initializes the platinum client.
        /// </summary>
        /// <param name="onboarding">Data needed for onboarding.</param>
        /// <param name="outputPath">Output directory path.</param>
        /// <param name="appVersion">Application version.</param>
        /// <param name="exceptionCallback">Callback when an exception is reached.</param>
        public static void Initialize(Onboarding onboarding, string outputPath, string appVersion, Action<Exception> exceptionCallback)
        {
            var proxy = new ProxySettings
            {
                Proxy = _SelectProxy(new Uri(onboarding.EndpointUrl)),
            };

            _Configuration = new MessageClientConfiguration
            {
                ApiKey = onboarding.ApiKey,
                ApplicationVersion = appVersion,
                FolderPath = outputPath,
                SecretKey = onboarding.ApiSecret,
                Timeout = TIMEOUT_SECONDS,
                UserProxy = proxy,
                WebSvcEndPoint = onboarding.EndpointUrl,
            };

            // All onboarding values have been copied in by this point, so this validity check
            // covers them all.
            if (!_Configuration.IsValidConfiguration)
            {
                const string message = "Invalid configuration";

                _Logger.Error(message);
                throw new Exception(message);
            }

            // A null callback leaves any handler from an earlier Initialize in place.
            if (exceptionCallback != null)
            {
                _ExceptionHandler = (sender, ex) =>
                {
                    exceptionCallback?.Invoke(ex.ExceptionDetails);
                };
            }

            Restart();

            _Logger.Info("Event system client initialized.");
        }

        /// <summary>
        /// Gets new instance of platinum client.
        /// </summary>
        private static void Restart()
        {
            // The current client is stopped and cleared before the field is overwritten. Once
            // overwritten, Stop, Dispose and the logging delegates reach only the new client.
            Stop();

            // The factory may return null. The null checks in Start, Stop and Dispose exist for
            // this case.
            _Client = _GetInstance(_Configuration, DecryptCallback);
            if (_Client != null && _ExceptionHandler != null)
            {
                // The handler belongs to each client instance, so it is attached again after every
                // recreation.
                _Client.ExceptionEvent += _ExceptionHandler;
            }

            Start();
        }

        /// <summary>
        /// Resets client proxy based on update from Optimizer.
        /// </summary>
        public static void ResetClientProxy()
        {
            var endPoint = new Uri(_Configuration.WebSvcEndPoint);
            // A null result means connecting directly, either because UseProxy is off or because
            // AutoSelect found no proxy.
            var settings = UseProxy ? _SelectProxy(endPoint) : null;

            // Both are direct connections: nothing changed, so the client is not recreated.
            if (settings == null && _Configuration.UserProxy.Proxy == null)
            {
                return;
            }

            // The proxy URIs resolved for this endpoint are compared, not the proxy objects, so an
            // equivalent new proxy does not force a restart.
            if (settings != null && _Configuration.UserProxy.Proxy != null && settings.GetProxy(endPoint).Equals(_Configuration.UserProxy.Proxy.GetProxy(endPoint)))
            {
                return;
            }

            // This mutates the shared configuration that Restart passes to the factory.
            _Configuration.UserProxy = new ProxySettings
            {
                Proxy = settings,
            };

            Restart();

            _Logger.Info(UseProxy ? "Impersonated Proxy." : "Connect without proxy.");
        }

        /// <summary>
        /// Provides callback to decrypt.
        /// </summary>
        /// <param name="value">Value to decrypt.</param>
        /// <remarks>
        /// The client does not really encrypt anything.
        /// </remarks>
        private static string DecryptCallback(string value) => value;
    }
}
