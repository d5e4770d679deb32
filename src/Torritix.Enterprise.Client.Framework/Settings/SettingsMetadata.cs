using System.Collections.Generic;
using System.Linq;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.FrameworkCore;
using Torritix.Obviria.FrameworkCore.Serialization;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
	/// <summary>
	/// Class SettingsMetadata.
	/// Implements the <see cref="Torritix.Asimov.Configuration.ConfigMetadata" />
	/// </summary>
	/// <seealso cref="Torritix.Asimov.Configuration.ConfigMetadata" />
	public class SettingsMetadata : ConfigMetadata
	{
		#region Properties
		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get; private set;
		}

		/// <summary>
		/// Gets the supported values.
		/// </summary>
		/// <value>The supported values.</value>
		public string[] SupportedValues
		{
			get; private set;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is read only.
		/// </summary>
		/// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
		public bool IsReadOnly
		{
			get; private set;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is internal.
		/// </summary>
		/// <value><c>true</c> if this instance is internal; otherwise, <c>false</c>.</value>
		public bool IsInternal
		{
			get; private set;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is locked.
		/// </summary>
		/// <value><c>true</c> if this instance is locked; otherwise, <c>false</c>.</value>
		public bool IsLocked
		{
			get; private set;
		}

		#endregion

		#region Initialization
		/// <summary>
		/// Initializes a new instance of the <see cref="SettingsMetadata"/> class.
		/// </summary>
		public SettingsMetadata()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SettingsMetadata"/> class.
		/// </summary>
		/// <param name="description">The description.</param>
		/// <param name="supportedValues">The supported values.</param>
		/// <param name="isReadOnly">if set to <c>true</c> [is read only].</param>
		/// <param name="isInternal">if set to <c>true</c> [is internal].</param>
		/// <param name="isLocked">if set to <c>true</c> [is locked].</param>
		public SettingsMetadata(string description, string[] supportedValues = null, bool isReadOnly = false, bool isInternal = false, bool isLocked = false)
		{
			Description = description;
			SupportedValues = supportedValues;
			IsReadOnly = isReadOnly;
			IsInternal = isInternal;
			IsLocked = isLocked;
		}

		#endregion

		#region ISelfSerializable

		/// <summary>
		/// Serializes the object to the specified object using the provided <paramref name="objWriter" />
		/// </summary>
		/// <param name="objWriter">Serializer to use</param>
		public override void Serialize(ISelfSerializer objWriter)
		{
			objWriter.Write(nameof(Description), Description);
			objWriter.Write(nameof(SupportedValues), SupportedValues, Entry.Write);
			objWriter.Write(nameof(IsReadOnly), IsReadOnly);
			objWriter.Write(nameof(IsInternal), IsInternal);
			objWriter.Write(nameof(IsLocked), IsLocked);
		}

		/// <summary>
		/// Deserializes the object from the specified object using the provided <paramref name="objReader" />
		/// </summary>
		/// <param name="objReader">Reader to use</param>
		public override void Deserialize(ISelfDeserializer objReader)
		{
			Description = objReader.ReadString(nameof(Description));
			ICollection<string> supportedValues = objReader.ReadCollection(nameof(SupportedValues), () => new List<string>(), Entry.ReadString);
			SupportedValues = supportedValues?.ToArray();
			IsReadOnly = objReader.ReadBoolean(nameof(IsReadOnly));
			IsInternal = objReader.ReadBoolean(nameof(IsInternal));
			IsLocked = objReader.ReadBoolean(nameof(IsLocked));
		}

		#endregion

		#region Methods

		/// <summary>
		/// Updates the specified description.
		/// </summary>
		/// <param name="description">The description.</param>
		/// <param name="supportedValues">The supported values.</param>
		/// <param name="isReadOnly">if set to <c>true</c> [is read only].</param>
		/// <param name="isInternal">if set to <c>true</c> [is internal].</param>
		/// <param name="isLocked">if set to <c>true</c> [is locked].</param>
		/// <returns>SettingsMetadata.</returns>
		public SettingsMetadata Update(Optional<string> description = default, Optional<string[]> supportedValues = default, Optional<bool> isReadOnly = default, Optional<bool> isInternal = default, Optional<bool> isLocked = default)
		{
			var result = new SettingsMetadata()
			{
				Description = description.HasValue ? description.Value : Description,
				SupportedValues = supportedValues.HasValue ? supportedValues.Value : SupportedValues,
				IsReadOnly = isReadOnly.HasValue ? isReadOnly.Value : IsReadOnly,
				IsInternal = isInternal.HasValue ? isInternal.Value : IsInternal,
				IsLocked = isLocked.HasValue ? isLocked.Value : IsLocked,
			};
			return result;
		}

		/// <summary>
		/// Updates from the specified metadata.
		/// </summary>
		/// <param name="metadata">The metadata.</param>
		/// <returns>SettingsMetadata.</returns>
		internal SettingsMetadata Update(SettingsBaseItemMetadata metadata)
		{
			return Update(metadata.Description, metadata.SupportedValues, metadata.IsReadOnly, metadata.IsInternal, metadata.IsLocked);
		}

		/// <summary>
		/// To the settings base item metadata.
		/// </summary>
		/// <returns>SettingsBaseItemMetadata.</returns>
		internal SettingsBaseItemMetadata ToSettingsBaseItemMetadata()
		{
			return new SettingsBaseItemMetadata(Description, SupportedValues, IsReadOnly, IsInternal, IsLocked);
		}

		#endregion
	}
}
