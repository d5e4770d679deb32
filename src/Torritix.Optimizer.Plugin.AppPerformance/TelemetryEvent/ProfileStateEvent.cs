/*
 * Records that an app's performance profile was enabled, disabled or deleted and converts the
 * record into a ComplexEvent under the AppPerf-ProfileState tag. The constructor copies its
 * arguments as given. The conversion emits the same five detail pairs in a fixed order, whatever
 * the action.
 */
using System;
using System.Collections.Generic;
using RalveZa.Contract.Telemetry;

namespace RalveZa.Plugin.AppPerformance.TelemetryEvent
{
    internal sealed class ProfileStateEvent
    {
        private const string TAG = "AppPerf-ProfileState";

        // Allowed in profile state events
        public const string ActionEnabled = "Enabled";
        public const string ActionDisabled = "Disabled";
        public const string ActionDeleted = "Deleted";

        public string Tag { get; }
        public string ClientName { get; }
        public Version ClientVersion { get; }
        public string Action { get; }
        public string AppName { get; }
        public string ProfileGuid { get; }

        public ProfileStateEvent(string clientName,
                                 Version clientVersion,
                                 string action,
                                 string appName,
                                 string profileGuid)
        {
            this.Tag = TAG;
            this.ClientName = clientName;
            this.ClientVersion = clientVersion;
            this.Action = action;
            this.AppName = appName;
            this.ProfileGuid = profileGuid;
        }

        /// <summary>
        /// Every field is included regardless of Action, so ClientVersion must be non-null; it is
        /// rendered in dotted form, e.g. 1.0.0.0. The profile GUID travels as the caller's string
        /// under the key ProfileGUID, with no parsing or reformatting.
        /// </summary>
        public static implicit operator ComplexEvent(ProfileStateEvent @event)
        {
            return new ComplexEvent(new EventTag(@event.Tag),
                                     new List<KeyValuePair<string, string>>()
                                     {
                                        new KeyValuePair<string, string>("ClientName", @event.ClientName),
                                        new KeyValuePair<string, string>("ClientVersion", @event.ClientVersion.ToString()),
                                        new KeyValuePair<string, string>("Action", @event.Action),
                                        new KeyValuePair<string, string>("AppName", @event.AppName),
                                        new KeyValuePair<string, string>("ProfileGUID", @event.ProfileGuid),
                                     });
        }
    }
}
