/*
 * Wraps a list of app names and converts it into a tagged ComplexEvent whose details number the
 * apps in order.
 */
using RalveZa.Contract.Telemetry;
using System.Collections.Generic;

namespace RalveZa.Plugin.AppPerformance.TelemetryEvent
{
    internal sealed class AppListEvent
    {
        private const string TAG = "AppPerf-AppList";

        public string Tag { get; }
        public string[] Apps { get; }

        public AppListEvent(string[] apps)
        {
            this.Tag = TAG;
            this.Apps = apps;
        }

        public static implicit operator ComplexEvent(AppListEvent @event)
        {
            List<KeyValuePair<string, string>> detail = new List<KeyValuePair<string, string>>();
            // Keys start at 1, so the apps a.exe and b.exe become AppPerf-App1=a.exe and
            // AppPerf-App2=b.exe, and an empty array yields an event with no details.
            for (int i = 0; i < @event.Apps.Length; i++)
            {
                detail.Add(new KeyValuePair<string, string>($"AppPerf-App{i+1}", @event.Apps[i]));
            }

            return new ComplexEvent(new EventTag(@event.Tag), detail);
        }
    }
}
