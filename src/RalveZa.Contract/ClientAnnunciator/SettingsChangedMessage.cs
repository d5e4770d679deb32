using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;

using FC=Torritix.Obviria.FrameworkCore;

using RalveZa.Contract.Settings;
using RalveZa.Contract.ClientAnnunciator;

namespace RalveZa.Contract.ClientAnnunciator
{
	/// <summary> A message class for exchanging SCRM messages between DCS Client and the agent System changes notification WCF contract </summary>
	[Serializable]
	[DataContract(Name = nameof(SettingsChangedMessage))]
	public class SettingsChangedMessage : Message
	{
		/// <summary> List of changed settings</summary>
		[DataMember(Name = "ChangedSettingsList")]
		readonly List<ChangedSettings> _ChangedSettingsList;
		/// <summary>
		/// AsReadOnly wraps the caller's list without copying, so later changes by the caller stay
		/// visible. A null list makes this getter throw.
		/// </summary>
		public IReadOnlyList<ChangedSettings> ChangedSettingsList => _ChangedSettingsList.AsReadOnly();

		public SettingsChangedMessage(Type source, List<ChangedSettings> changedSettingsList) : base(source)
		{
			_ChangedSettingsList = changedSettingsList;
		}
	}
}
