/*
 * Records one settings value change as an immutable record with a fixed tag and converts it
 * implicitly into a ComplexEvent of seven string pairs. The old value, the new value and the
 * result are all turned into text through ValueToString, so a null among them becomes a
 * placeholder instead of failing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Telemetry;

namespace Torritix.Enterprise.Client.Framework.Settings
{
	internal sealed class TelemetrySettingsValueChangeEvent
	{
		public string Tag { get; }
		public string ClientName { get; }
		public Version ClientVersion { get; }
		public string PluginName { get; }
		public string PropertyName { get; }
		public object From { get; }
		public object To { get; }
		public Result Result { get; }

		public TelemetrySettingsValueChangeEvent(string clientName, Version clientVersion, string pluginName, string propertyName, object from, object to, Result result)
		{
			// The tag is fixed here, unlike the plugin state event, whose tag comes from the
			// caller.
			Tag = "DO-SettingChange";
			ClientName = clientName;
			ClientVersion = clientVersion;
			PluginName = pluginName;
			PropertyName = propertyName;
			From = from;
			To = to;
			Result = result;
		}

		public static implicit operator ComplexEvent(TelemetrySettingsValueChangeEvent @event)
		{
			ComplexEvent result = new ComplexEvent(
				new EventTag(@event.Tag),
				new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("ClientName", @event.ClientName),
					new KeyValuePair<string, string>("ClientVersion", @event.ClientVersion.ToString()),
					new KeyValuePair<string, string>("PluginName", @event.PluginName),
					new KeyValuePair<string, string>("PropertyName", @event.PropertyName),
					new KeyValuePair<string, string>("ValueFrom", ValueToString(@event.From)),
					new KeyValuePair<string, string>("ValueTo", ValueToString(@event.To)),
					new KeyValuePair<string, string>("Result", ValueToString(@event.Result))
				}
			);

			return result;
		}

		/// <summary>
		/// Uses the TypeDescriptor converter for the value's runtime type, which falls back to
		/// ToString when the type has no specific converter. For example, the int 42 becomes "42",
		/// and null becomes "&lt;null&gt;".
		/// </summary>
		internal static string ValueToString(object value)
		{
			return value != null 
				? TypeDescriptor.GetConverter(value.GetType()).ConvertToString(value)
				: "<null>";
		}
	}
}
