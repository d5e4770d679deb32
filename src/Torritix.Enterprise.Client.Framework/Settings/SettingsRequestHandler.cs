using System.Collections.Generic;
using RalveZa.Contract;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Provides a mechanism to handle the settings events.
    /// </summary>
    public abstract class SettingsRequestHandler
    {
        /// <summary>
        /// Gets settings item builder.
        /// </summary>
        protected SettingsItemBuilder SettingsItemBuilder { get; private set; }

        /// <summary>
        /// Method is called when the handler is created, but not yet added to the aggregator.
        /// </summary>
        /// <param name="aggregator">The aggregator of the new handler.</param>
        protected internal virtual void OnCreate(IPluginSettingsAggregator aggregator)
        {

        }

        /// <summary>
        /// Method is called when the handler is about to be added to the aggregator.
        /// </summary>
        /// <param name="aggregator">The aggregator of the new handler.</param>
        protected internal virtual void OnAdding(IPluginSettingsAggregator aggregator)
        {
            // The builder is available only from adding until removal. Overrides must call the
            // base method, or SettingsItemBuilder stays null. OnCreate runs before this, so the
            // builder is not set there yet.
            SettingsItemBuilder = aggregator.SettingsItemBuilder;
        }

        /// <summary>
        /// Method is called when the handler is added to the aggregator.
        /// </summary>
        /// <param name="aggregator">The aggregator of the new handler.</param>
        protected internal virtual void OnAdded(IPluginSettingsAggregator aggregator)
        {

        }

        /// <summary>
        /// Method is called when the handler is being removed from the aggregator.
        /// </summary>
        /// <param name="aggregator">The aggregator of the new handler.</param>
        protected internal virtual void OnRemoving(IPluginSettingsAggregator aggregator)
        {

        }

        /// <summary>
        /// Method is called when the handler is removed from the aggregator.
        /// </summary>
        /// <param name="aggregator">The aggregator of the new handler.</param>
        protected internal virtual void OnRemoved(IPluginSettingsAggregator aggregator)
        {
            // This clears the builder after removal. Overrides should call the base method so a
            // detached handler does not keep the aggregator's builder.
            SettingsItemBuilder = null;
        }

        /// <summary>
        /// Method is called when the aggregator is destroyed.
        /// </summary>
        /// <remarks>
        /// This method is called not only when the handler itself is destroyed but also ANY time when an aggregator is destroyed.
        /// </remarks>
        /// <param name="aggregator">The aggregator of the new handler.</param>
        protected internal virtual void OnDispose(IPluginSettingsAggregator aggregator)
        {

        }

        /// <summary>
        /// Method is called when the property value is going to be changed.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        /// <param name="value">The value associated with this property.</param>
        /// <returns>The <see cref="Result" /> of the operation.</returns>
        /// <remarks>
        /// This method is called INSTEAD of operation execution but not before or after.
        /// </remarks>
        protected internal abstract Result OnSetValue(SettingsName name, object value);

        /// <summary>
        /// Method is called when the property metadata is going to be changed.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        /// <param name="metadata">The metadata associated with this property.</param>
        /// <returns>The <see cref="Result" /> of the operation.</returns>
        /// <remarks>
        /// This method is called INSTEAD of operation execution but not before or after.
        /// </remarks>
        protected internal abstract Result OnSetMetadata(SettingsName name, SettingsBaseItemMetadata metadata);

        /// <summary>
        /// Method is called when a property is going to be read.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        /// <returns>The <see cref="SettingsItem" />, or <code>null</code> if this property cannot be handled.</returns>
        /// <remarks>
        /// This method is called INSTEAD of operation execution but not before or after.
        /// </remarks>
        protected internal abstract SettingsItem OnGetItem(SettingsName name);

        /// <summary>
        /// Method is called when a group of properties are going to be read.
        /// </summary>
        /// <param name="pattern">The regular expression string used to filter the list of retrieved properties.</param>
        /// <param name="metadataFilter">The metadata filter used to filter the list of retrieved properties.</param>
        /// <returns>The list of supported properties or an empty list if no properties can be handled.</returns>
        /// <remarks>
        /// This method is called INSTEAD of operation execution but not before or after.
        /// </remarks>
        protected internal abstract IReadOnlyList<SettingsItem> OnGetItemList(string pattern, System.Predicate<SettingsBaseItemMetadata> metadataFilter);
    }
}
