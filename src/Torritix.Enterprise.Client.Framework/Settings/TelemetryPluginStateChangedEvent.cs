/*
 * Holds a plugin state transition as an immutable record and converts it implicitly into a
 * ComplexEvent. The event carries the caller-supplied tag and five string pairs, with both states
 * written through the enum's ToString.
 */
using System;
using System.Collections.Generic;
using RalveZa.Contract.Common;
using RalveZa.Contract.Telemetry;

namespace Torritix.Enterprise.Client.Framework.Settings
{
	internal sealed class TelemetryPluginStateChangedEvent
	{
		public string Tag { get; }
		public String PluginName { get; }

		public PluginState From { get; }
		public PluginState To { get; }

		public String When { get; }
		public String Message { get; }

		public TelemetryPluginStateChangedEvent(string tag, String pluginName, PluginState from, PluginState to, String when, String message)
		{
			Tag = tag;
			PluginName = pluginName;
			From = from;
			To = to;
			When = when;
			Message = message;
		}

		public static implicit operator ComplexEvent(TelemetryPluginStateChangedEvent @event)
		{
			ComplexEvent result = new ComplexEvent(
				new EventTag(@event.Tag),
				new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("PluginName", @event.PluginName),
					new KeyValuePair<string, string>("PluginStateBefore", @event.From.ToString()),
					new KeyValuePair<string, string>("PluginStateAfter", @event.To.ToString()),
					new KeyValuePair<string, string>("FailureType", "Failed" + @event.When + "Plugin"),
					new KeyValuePair<string, string>("Message", @event.Message)
				}
			);
			return result;
		}
	}
}
