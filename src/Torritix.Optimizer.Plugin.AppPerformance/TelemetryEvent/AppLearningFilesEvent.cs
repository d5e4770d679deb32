/*
 * Carries the details of an app-learning folder event and turns them into a FolderEvent through an
 * implicit conversion. The constructor captures the folder path, app and process names, the HT
 * value and the workload type. The conversion pairs the folder path with a fixed list of string
 * key/value pairs, in which PluginName always comes from ConstVariables.PLUGIN_NAME.
 */
using System.Collections.Generic;
using RalveZa.Contract.Telemetry;
using RalveZa.Plugin.AppPerformance.Utility;

namespace RalveZa.Plugin.AppPerformance.TelemetryEvent
{
    internal sealed class AppLearningFilesEvent
    {
        public string PluginName { get { return ConstVariables.PLUGIN_NAME; } }
        public string AppName { get; }
        public string ProcessName { get; }
        public string FolderPath { get; }
        public double HT { get; }
        public int WorkloadType { get; }

        public AppLearningFilesEvent(string folderPath, string appName, string processName, double ht, int workloadType)
        {
            this.FolderPath = folderPath;
            this.AppName = appName;
            this.ProcessName = processName;
            this.HT = ht;
            this.WorkloadType = workloadType;
        }

        /// <summary>
        /// Lets an instance be passed wherever a FolderEvent is expected. HT is written with one
        /// decimal place in the current culture's number format, so 12.345 becomes 12.3, and
        /// WorkloadType is written as its plain integer text.
        /// </summary>
        public static implicit operator FolderEvent(AppLearningFilesEvent @event)
        {
            return new FolderEvent(@event.FolderPath,
                                   new List<SerializableKeyValuePair<string, string>>()
                                   {
                                       new SerializableKeyValuePair<string, string>("PluginName", @event.PluginName),
                                       new SerializableKeyValuePair<string, string>("AppName", @event.AppName),
                                       new SerializableKeyValuePair<string, string>("ProcessName", @event.ProcessName),
                                       new SerializableKeyValuePair<string, string>("HT", @event.HT.ToString("F1")),
                                       new SerializableKeyValuePair<string, string>("WorkloadType", @event.WorkloadType.ToString()),
                                   });
        }
    }
}
