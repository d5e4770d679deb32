using Torritix.Obviria.FrameworkCore.ObjectExtension;
using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Communication;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Telemetry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

namespace Torritix.Enterprise.Client.Framework.Settings
{
  /// <summary>
  /// Provides access and control over plugin settings.
  /// </summary>
  /// <typeparam name="TPlugin">Plugin type.</typeparam>
  /// <seealso cref="IPluginSettingsWirable" />
  public class PluginSettings<TPlugin> : IPluginSettingsWirable, IPluginSettingsAggregator
    where TPlugin : IContract
  {
    private static readonly ILog _Logger = LogManager.GetLogger(typeof(TPlugin));

    private readonly IPluginCommandRouter _CommandRouter;
    private readonly ISettingsStorage _Storage;
    private readonly LinkedList<SettingsRequestHandler> _HandlerList;
    private sealed class PluginSettingsItemComparer : EqualityComparer<SettingsItem>
    {
      public override bool Equals(SettingsItem x, SettingsItem y)
      {
        return Equals(x?.Name, y?.Name);
      }

      public override int GetHashCode(SettingsItem obj)
      {
        if (obj == null) return 0;
        return obj.Name.GetHashCode();
      }
    }

    /// <summary>
    /// Gets a contract name.
    /// </summary>
    /// <value>The contract name.</value>
    public string ContractName { get; }

    /// <summary>
    /// Gets a settings item builder.
    /// </summary>
    /// <value>The settings item builder.</value>
    public SettingsItemBuilder SettingsItemBuilder { get; }

    /// <summary>
    /// Occurs when value of a setting is changing.
    /// </summary>
    public event ValueChangingEventHandler ValueChanging;

    /// <summary>
    /// Occurs when value of a setting changed.
    /// </summary>
    public event ValueChangedEventHandler ValueChanged;

    /// <summary>
    /// Occurs when meta-data of a setting is changing.
    /// </summary>
    public event MetadataChangingEventHandler MetadataChanging;

    /// <summary>
    /// Occurs when meta-data of a setting changed.
    /// </summary>
    public event MetadataChangedEventHandler MetadataChanged;

    /// <summary>
    /// Initializes a new instance of the <see cref="PluginSettings{TPlugin}"/> class.
    /// </summary>
    /// <param name="agent">The agent.</param>
    /// <param name="commandRouter">The plugin command router.</param>
    /// <param name="settingsLocalization">The settings localization.</param>
    /// <exception cref="PluginMissingException">Provided command router was used before being configured with plugin contract and instance.</exception>
    public PluginSettings(IAgent agent, IPluginCommandRouter commandRouter, ISettingsLocalization settingsLocalization = null)
    {
      var settings = new AggregatedSettings(agent);
      _CommandRouter = commandRouter;
      _Storage = new MemorySettingsStorage(settings);
      _HandlerList = new LinkedList<SettingsRequestHandler>();

      ContractName = PluginMetadata<TPlugin>.ContractType.Name;
      SettingsItemBuilder = new SettingsItemBuilder(settings, ContractName, settingsLocalization);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PluginSettings{TPlugin}"/> class.
    /// </summary>
    /// <param name="agent">The agent.</param>
    /// <param name="commandRouter">The plugin command router.</param>
    /// <param name="handlerArray">The settings request handler array.</param>
    /// <exception cref="PluginMissingException">Provided command router was used before being configured with plugin contract and instance.</exception>
    public PluginSettings(IAgent agent, IPluginCommandRouter commandRouter, params SettingsRequestHandler[] handlerArray)
      : this(agent, commandRouter)
    {
      handlerArray.Execute(AddHandler);
    }

    /// <summary>
    /// Sets the settings value of the specified name.
    /// </summary>
    /// <param name="name">The settings name.</param>
    /// <param name="value">The settings value.</param>
    /// <returns>The result of the operation.</returns>
    /// <exception cref="UnsupportedValueException">
    /// Value change requested for property which has Supported Values and requested value is null.
    /// or
    /// Value of a setting with specific Supported Values metadata was set to value which is not listed in those values.
    /// </exception>
    /// <exception cref="InvalidOperationException">Value set result cannot be null.</exception>
    public Result SetValue(SettingsName name, object value)
    {
      ValidateName(ref name);

      var item = GetItem(name);

      if (item.Metadata.IsLocked)
        throw PropertyLockedException.Create(name);
      ExternalRequestContext context;
      var isExternal = RequestContext.IsExternal(out context);
      if (isExternal && item.Metadata.IsInternal)
        throw InternalPropertyException.Create(name);

      var supportedValues = item.Metadata.SupportedValues;
      if (supportedValues != null)
      {
        if (value == null) throw new UnsupportedValueException("The value requiring supported values validation cannot be null");
        var converter = TypeDescriptor.GetConverter(value.GetType());
        var stringValue = converter.CanConvertTo(typeof(string)) ? converter.ConvertToString(value) : value.ToString();
        if (supportedValues.All(supportedValue => supportedValue.Invariant != stringValue))
          throw new UnsupportedValueException("Value (" + stringValue + ") does not match any of the supported values");
      }

      Result setValueResult = null;
      var valueChangingEventArgs = new ValueChangingEventArgs(name, item.Value, value);
      OnValueChanging(valueChangingEventArgs);
      if (!valueChangingEventArgs.Cancel)
      {
        SettingsName globalName, localName;

        if (_Storage.Exists(globalName = TranslateToGlobal(name)))
          setValueResult = _Storage.SetValue(globalName, value);
        else if (_Storage.Exists(localName = TranslateToLocal(name)))
          setValueResult = _Storage.SetValue(localName, value);
        else if (_HandlerList.All(handler => (setValueResult = handler.OnSetValue(name, value)) == null))
          setValueResult = OnSetValue(name, value);

        switch (setValueResult)
        {
          case SuccessChangeResult result:
            _Logger.Info($"Value changed with <{result?.State}> result state [{name}]: {value}");
            OnValueChanged(new ValueChangedEventArgs(name, item.Value, value));
            break;
          case FailResult fail:
            _Logger.Warn($"Value failed to change with \"{fail?.Reason}\" message [{name}]");
            break;
          case ReadOnlyChangeResult _:
            _Logger.Warn($"Value failed to change since [{name}] value is read-only.");
            break;
          default:
            throw new InvalidOperationException("Value set result cannot be null");
        }
      }
      else setValueResult = SettingsChangeResult.Cancel();

      if (isExternal && !Equals(item.Value.Invariant, value))
        _CommandRouter.Get<ITelemetry>()?.Send(new TelemetrySettingsValueChangeEvent(
          context.ClientInfo.Name,
          context.ClientInfo.Version,
          PluginMetadata<TPlugin>.Name,
          name,
          item.Value.Invariant,
          value,
          setValueResult));
      return setValueResult;
    }

    /// <summary>
    /// Sets the settings metadata of the specified name.
    /// </summary>
    /// <param name="name">The settings name.</param>
    /// <param name="metadata">The settings metadata.</param>
    /// <returns>The result of the operation.</returns>
    /// <exception cref="ArgumentException">
    /// Cannot change Internal property of a setting.
    /// or
    /// Cannot change Read-Only property of a setting.
    /// or
    /// Cannot change Description property of a setting.
    /// or
    /// Cannot change Supported Values property of a setting.
    /// </exception>
    /// <exception cref="InvalidOperationException">Metadata set result cannot be null.</exception>
    public Result SetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
    {
      ValidateName(ref name);

      if (RequestContext.IsExternal(out var context))
      {
        if (metadata.IsInternal.HasValue)
          throw new ArgumentException("IsInternal metadata property cannot be changed");
        if (metadata.IsReadOnly.HasValue)
          throw new ArgumentException("IsReadOnly metadata property cannot be changed");
        if (metadata.Description.HasValue)
          throw new ArgumentException("Description metadata property cannot be changed");
        if (metadata.SupportedValues.HasValue)
          throw new ArgumentException("SupportedValues metadata property cannot be changed");
      }

      Result setMetadataResult = null;
      var metadataChangingEventArgs = new MetadataChangingEventArgs(name, metadata);

      OnMetadataChanging(metadataChangingEventArgs);
      if (!metadataChangingEventArgs.Cancel)
      {
        SettingsName globalName, localName;

        if (_Storage.Exists(globalName = TranslateToGlobal(name)))
          setMetadataResult = _Storage.SetMetadata(globalName, metadata);
        else if (_Storage.Exists(localName = TranslateToLocal(name)))
          setMetadataResult = _Storage.SetMetadata(localName, metadata);
        else if (_HandlerList.All(item => (setMetadataResult = item.OnSetMetadata(name, metadata)) == null))
          setMetadataResult = OnSetMetadata(name, metadata);

        switch (setMetadataResult)
        {
          case SuccessChangeResult result:
            var builder = new StringBuilder();
            builder.Append("{ ");
            if (metadata.Description.HasValue)
            {
              builder.Append("Description: \"");
              builder.Append(metadata.Description.Value == null ? "<null>" : metadata.Description.Value == string.Empty ? "<empty>" : metadata.Description.Value);
              builder.Append("\"");
            }
            if (metadata.SupportedValues.HasValue)
            {
              if (builder.Length > 2) builder.Append(", ");
              builder.Append("SupportedValues: ");
              if (metadata.SupportedValues.Value != null)
              {
                builder.Append('[');
                builder.Append(string.Join(", ", metadata.SupportedValues.Value));
                builder.Append(']');
              }
              else
              {
                builder.Append("<null>");
              }
            }
            if (metadata.IsReadOnly.HasValue)
            {
              if (builder.Length > 2) builder.Append(", ");
              builder.Append("IsReadOnly: ");
              builder.Append(metadata.IsReadOnly.Value);
            }
            if (metadata.IsInternal.HasValue)
            {
              if (builder.Length > 2) builder.Append(", ");
              builder.Append("IsInternal: ");
              builder.Append(metadata.IsInternal.Value);
            }
            if (metadata.IsLocked.HasValue)
            {
              if (builder.Length > 2) builder.Append(", ");
              builder.Append("IsLocked: ");
              builder.Append(metadata.IsLocked.Value);
            }
            builder.Append(" }");

            _Logger.Info($"Metadata changed with <{result?.State}> result state [{name}]: {builder}");
            OnMetadataChanged(new MetadataChangedEventArgs(name, metadata));
            break;
          case FailResult fail:
            _Logger.Warn($"Metadata failed to change with \"{fail?.Reason}\" message [{name}]");
            break;
          case ReadOnlyChangeResult _:
            _Logger.Warn($"Metadata failed to change since [{name}] metadata is read-only.");
            break;
          default:
            throw new InvalidOperationException("Metadata set result cannot be null");
        }
      }
      else
        setMetadataResult = SettingsChangeResult.Cancel();

      return setMetadataResult;
    }

    /// <summary>
    /// Gets the settings value of the specified name.
    /// </summary>
    /// <param name="name">The settings name.</param>
    /// <returns>The settings value.</returns>
    public object GetValue(SettingsName name)
    {
      return GetItem(name).Value.Invariant;
    }

    /// <summary>
    /// Gets the settings item of the specified name.
    /// </summary>
    /// <param name="name">The settings name.</param>
    /// <returns>The settings item.</returns>
    public SettingsItem GetItem(SettingsName name)
    {
      ValidateName(ref name);

      SettingsName globalName, localName;
      SettingsItem item;

      if (_Storage.Exists(globalName = TranslateToGlobal(name)))
        item = SettingsItemBuilder.Create(_Storage.GetItem(globalName));
      else if (_Storage.Exists(localName = TranslateToLocal(name)))
        item = SettingsItemBuilder.Create(_Storage.GetItem(localName));
      else
        item = _HandlerList
          .Select(handler => handler.OnGetItem(name))
          .FirstOrDefault(handlerItem => handlerItem != null) ?? OnGetItem(name);

      if (item.Metadata.IsInternal && RequestContext.IsExternal(out _))
      {
        throw InternalPropertyException.Create(name);
      }

      return item;
    }

    /// <summary>
    /// Gets the read-only list of all settings items.
    /// </summary>
    /// <returns>The read-only list of settings items.</returns>
    public IReadOnlyList<SettingsItem> GetItemList()
    {
      return GetItemList("*", null);
    }

    /// <summary>
    /// Gets the read-only list of settings items of the specified pattern.
    /// </summary>
    /// <param name="pattern">The inclusive wildcard pattern.</param>
    /// <returns>The read-only list of settings items.</returns>
    public IReadOnlyList<SettingsItem> GetItemList(string pattern)
    {
      return GetItemList(pattern, null);
    }

    /// <summary>
    /// Gets the read-only list of settings items of the specified pattern.
    /// </summary>
    /// <param name="pattern">The inclusive wildcard pattern.</param>
    /// <param name="metadataFilter">The metadata filter.</param>
    /// <returns>The read-only list of settings items.</returns>
    public IReadOnlyList<SettingsItem> GetItemList(string pattern, Predicate<SettingsBaseItemMetadata> metadataFilter)
    {
      if (metadataFilter == null)
        metadataFilter = metadata => true;

      Predicate<SettingsBaseItemMetadata> isAllowed;

      if (RequestContext.IsExternal(out _))
        isAllowed = metadata => !(bool)metadata.IsInternal && metadataFilter(metadata);
      else
        isAllowed = metadataFilter;

      return _Storage.GetItemList("." + pattern, isAllowed)
                .Select(item => SettingsItemBuilder.Create(item))
                .Pipe(result => ThrowingUnion(result, _Storage.GetItemList(ContractName + "." + pattern, isAllowed).Select(item => SettingsItemBuilder.Create(item))))
                .Pipe(result => ThrowingUnion(result, _HandlerList.SelectMany(item => item.OnGetItemList(pattern, isAllowed))))
                .Pipe(result => ThrowingUnion(result, OnGetItemList(pattern, isAllowed)))
                .ToList()
                .AsReadOnly();
    }

    /// <summary>
    /// Adds a settings request handler to the collection.
    /// </summary>
    /// <param name="handler">The settings request handler.</param>
    /// <exception cref="ArgumentNullException">The handler argument is null.</exception>
    public void AddHandler(SettingsRequestHandler handler)
    {
      if (handler == null)
        throw new ArgumentNullException(nameof(handler));

      handler.OnAdding(this);
      _HandlerList.AddLast(handler);
      handler.OnAdded(this);
    }

    /// <summary>
    /// Removes a settings request handler from the collection.
    /// </summary>
    /// <param name="handler">The settings request handler.</param>
    /// <returns>Whether the handler as successfully removed or not.</returns>
    /// <exception cref="ArgumentNullException">The handler argument is null.</exception>
    public bool RemoveHandler(SettingsRequestHandler handler)
    {
      if (handler == null)
        throw new ArgumentNullException(nameof(handler));

      handler.OnRemoving(this);
      var result = _HandlerList.Remove(handler);
      handler.OnRemoved(this);
      return result;
    }

    /// <summary>
    /// Called when requested to set settings value of the specified name.
    /// </summary>
    /// <param name="name">The settings name.</param>
    /// <param name="value">The settings value.</param>
    /// <returns>The result of operation or null if not supported.</returns>
    /// <exception cref="PropertyNotFoundException">A setting with a specified name does not exist.</exception>
    protected virtual Result OnSetValue(SettingsName name, object value)
    {
      throw PropertyNotFoundException.Create(name);
    }

    /// <summary>
    /// Called when requested to set settings metadata of the specified name.
    /// </summary>
    /// <param name="name">The settings name.</param>
    /// <param name="metadata">The settings metadata.</param>
    /// <returns>The result of operation or null if not supported.</returns>
    /// <exception cref="PropertyNotFoundException">A setting with a specified name does not exist.</exception>
    protected virtual Result OnSetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
    {
      throw PropertyNotFoundException.Create(name);
    }

    /// <summary>
    /// Called when requested to get settings item of the specified name.
    /// </summary>
    /// <param name="name">The settings name.</param>
    /// <returns>The settings item or null if not supported.</returns>
    /// <exception cref="PropertyNotFoundException">A setting with a specified name does not exist.</exception>
    protected virtual SettingsItem OnGetItem(SettingsName name)
    {
      throw PropertyNotFoundException.Create(name);
    }

    /// <summary>
    /// Called when requested to get read-only list of settings items of the specified pattern.
    /// </summary>
    /// <param name="pattern">The inclusive wildcard pattern..</param>
    /// <param name="metadataFilter">The metadata filter.</param>
    /// <returns>The read-only list of settings items or empty list if not supported.</returns>
    protected virtual IReadOnlyList<SettingsItem> OnGetItemList(string pattern, Predicate<SettingsBaseItemMetadata> metadataFilter)
    {
      return new List<SettingsItem>().AsReadOnly();
    }

    /// <summary>
    /// Called when value of a setting is changing.
    /// </summary>
    /// <param name="e">The <see cref="ValueChangingEventArgs"/> instance containing the event data.</param>
    protected virtual void OnValueChanging(ValueChangingEventArgs e)
    {
      ValueChanging?.Invoke(this, e);
    }

    /// <summary>
    /// Called when value of a setting changed.
    /// </summary>
    /// <param name="e">The <see cref="ValueChangedEventArgs"/> instance containing the event data.</param>
    protected virtual void OnValueChanged(ValueChangedEventArgs e)
    {
      ValueChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Called when meta-data of a setting is changing.
    /// </summary>
    /// <param name="e">The <see cref="MetadataChangingEventArgs"/> instance containing the event data.</param>
    protected virtual void OnMetadataChanging(MetadataChangingEventArgs e)
    {
      MetadataChanging?.Invoke(this, e);
    }

    /// <summary>
    /// Called when meta-data of a setting changed.
    /// </summary>
    /// <param name="e">The <see cref="MetadataChangedEventArgs"/> instance containing the event data.</param>
    protected virtual void OnMetadataChanged(MetadataChangedEventArgs e)
    {
      MetadataChanged?.Invoke(this, e);
    }

    private void ValidateName(ref SettingsName name)
    {
      if (name.PartCount == 0)
        throw new ArgumentException("Name must not be empty");

      if (name[0] == string.Empty)
        throw new ArgumentException("First part of the name must not be empty");
    }

    private SettingsName TranslateToGlobal(SettingsName pluginPropertyName)
    {
      return new SettingsName(string.Empty, pluginPropertyName);
    }
    private SettingsName TranslateToLocal(SettingsName pluginPropertyName)
    {
      return new SettingsName(ContractName, pluginPropertyName);
    }

    private static IEnumerable<SettingsItem> ThrowingUnion(IEnumerable<SettingsItem> first, IEnumerable<SettingsItem> second)
    {
      var set = new HashSet<SettingsItem>(new PluginSettingsItemComparer());

      foreach (var item in first)
        if (set.Add(item))
          yield return item;
        else
          throw new DuplicatePropertyException($"Settings property \"{item.Name.Invariant}\" already exists");

      foreach (var item in second)
        if (set.Add(item))
          yield return item;
        else
          throw new DuplicatePropertyException($"Settings property \"{item.Name.Invariant}\" already exists");
    }
  }

  /// <summary>
  /// Represents settings plugin missing exception.
  /// </summary>
  /// <seealso cref="SettingsException" />
  [ExcludeFromCodeCoverage]
  public class PluginSettingsMissingException : SettingsException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PluginSettingsMissingException"/> class.
    /// </summary>
    public PluginSettingsMissingException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PluginSettingsMissingException"/> class.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public PluginSettingsMissingException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PluginSettingsMissingException"/> class.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="innerException">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
    public PluginSettingsMissingException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }

  /// <summary>
  /// Represents duplicate property exception.
  /// </summary>
  /// <seealso cref="SettingsException" />
  [ExcludeFromCodeCoverage]
  public sealed class DuplicatePropertyException : SettingsException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DuplicatePropertyException"/> class.
    /// </summary>
    public DuplicatePropertyException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DuplicatePropertyException"/> class.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public DuplicatePropertyException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DuplicatePropertyException"/> class.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="innerException">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
    public DuplicatePropertyException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }

  /// <summary>
  /// Represents invalid property exception.
  /// </summary>
  /// <seealso cref="SettingsException" />
  [ExcludeFromCodeCoverage]
  public sealed class PropertyNotFoundException : SettingsException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyNotFoundException"/> class.
    /// </summary>
    public PropertyNotFoundException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyNotFoundException"/> class.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public PropertyNotFoundException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyNotFoundException"/> class.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="innerException">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
    public PropertyNotFoundException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    /// <summary>
    /// Creates property not found exception using specified name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>The property not found exception.</returns>
    public static PropertyNotFoundException Create(SettingsName name)
    {
      return new PropertyNotFoundException($"Settings property \"{name}\" not found");
    }
  }
}
