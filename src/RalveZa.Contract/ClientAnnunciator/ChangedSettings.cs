/*
 * Records one setting change as a data contract: the setting's name and its values before and
 * after the change, both held as untyped objects.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

using FC=Torritix.Obviria.FrameworkCore;

using RalveZa.Contract.Settings;

namespace RalveZa.Contract.ClientAnnunciator
{
	/// <summary> This contract item describes settings changes</summary>
	[Serializable]
	[DataContract(Name = nameof(ChangedSettings))]
	public class ChangedSettings
	{
		[DataMember(Name = "Name")] public SettingsName Name { get; protected set; }
		[DataMember(Name = "ValueFrom")] public object ValueFrom { get; protected set; }
		[DataMember(Name = "ValueTo")] public object ValueTo { get; protected set; }

		/// <summary>
		/// This constructor is the only public way to set the values, because the setters are
		/// protected.
		/// </summary>
		public ChangedSettings(SettingsName name, object valueFrom, object valueTo)
		{
			Name = name;
			ValueFrom = valueFrom;
			ValueTo = valueTo;
		}
	}
}
