/*
 * Describes a change in the learning state of an app model and converts it into a ComplexEvent
 * under the AppPerf-LearningState tag. The public constants list the model names and action
 * strings callers pass in, but the constructor stores whatever strings it receives without
 * checking them. The implicit conversion chooses between two detail layouts depending on the
 * action.
 */
using System;
using System.Collections.Generic;
using RalveZa.Contract.Telemetry;

namespace RalveZa.Plugin.AppPerformance.TelemetryEvent
{
    internal sealed class LearningStateEvent
    {
        private const string TAG = "AppPerf-LearningState";

        // Model names
        public const string ModelNameDpo6CpuMemory = "Dpo6_Cpu_Memory";
        public const string ModelNameDpo6Cpu = "Dpo6_Cpu";

        // Allowed in learning state events
        public const string ActionStarted = "Started";
        public const string ActionPaused = "Paused";
        public const string ActionResumed = "Resumed";
        public const string ActionDeleted = "Deleted";
        public const string ActionCompleted = "Completed";

        public string Tag { get; }
        public string ClientName { get; }
        public Version ClientVersion { get; }
        public string ModelName { get; }
        public string Action { get; }
        public string AppName { get; }

        public LearningStateEvent(string clientName,
                                  Version clientVersion,
                                  string modelName,
                                  string action,
                                  string appName)
        {
            this.Tag = TAG;
            this.ClientName = clientName;
            this.ClientVersion = clientVersion;
            this.ModelName = modelName;
            this.Action = action;
            this.AppName = appName;
        }

        public static implicit operator ComplexEvent(LearningStateEvent @event)
        {
            // The == comparison is an exact, case-sensitive string match, so only Completed takes
            // this branch and completed does not. This layout carries only ModelName, Action and
            // AppName, so ClientName and ClientVersion are never read here and ClientVersion may
            // be null.
            if (@event.Action == ActionCompleted)
            {
                return new ComplexEvent(new EventTag(@event.Tag),
                                        new List<KeyValuePair<string, string>>()
                                        {
                                            new KeyValuePair<string, string>("ModelName", @event.ModelName),
                                            new KeyValuePair<string, string>("Action", @event.Action),
                                            new KeyValuePair<string, string>("AppName", @event.AppName),
                                        });
            }

            // Every other action, including strings that are not among the constants, also reports
            // the client name and version. ClientVersion must be non-null on this path because
            // ToString() is called on it, and it produces the dotted form, e.g. new Version(2, 1)
            // becomes 2.1.
            return new ComplexEvent(new EventTag(@event.Tag),
                                    new List<KeyValuePair<string, string>>()
                                    {
                                        new KeyValuePair<string, string>("ClientName", @event.ClientName),
                                        new KeyValuePair<string, string>("ClientVersion", @event.ClientVersion.ToString()),
                                        new KeyValuePair<string, string>("ModelName", @event.ModelName),
                                        new KeyValuePair<string, string>("Action", @event.Action),
                                        new KeyValuePair<string, string>("AppName", @event.AppName),
                                    });
        }
    }
}
