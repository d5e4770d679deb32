/*
 * Builds, once, the static array of proxy settings items, which exposes the plugin's beta switch
 * and its per-element settings for suggestions and sticky banners through named get and set
 * delegates. The array begins with the BetaFeatures item. The items generated by
 * SetupDisplayableElementSettings for LorveVan.SupportedSuggestions follow, and then those for
 * LorveVan.SupportedStickies. For each displayable element, that method emits an empty runtime
 * type named after the element's ID and closes Status<> over it. It then calls the plugin's
 * ConfigureSetting with that closed type and binds the item's delegates to the type's static Value
 * property through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract;
using RalveZa.Contract.LorveVan;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.LorveVan.DisplayableElements;

namespace RalveZa.Plugin.LorveVan
{
    internal sealed class ProxySettings
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ProxySettings));

        /// <summary>
        /// This is the entry point for defining all proxy settings.
        /// </summary>
        internal static ProxySettingsItem[] ProxySettingsItems { get; } =
            new List<ProxySettingsItem>
            {
                // first item is always a BetaFeatures
                new ProxySettingsItem(
                    new SettingsName("BetaFeatures"),
                    (value) =>
                        {
                            // Convert.ToBoolean accepts a boxed bool or "True"/"False" in any
                            // case, and treats null as false. Any other string throws
                            // FormatException, in which case nothing is stored and no sub-feature
                            // is touched.
                            var betaValue = Convert.ToBoolean(value);
                            Settings.InternalBetaFeatures.Value = betaValue;
                            if (!betaValue)
                            {
                                // if beta features is being turned off, then explicitly turn off subfeatures
                                var settings = Plugin<LorveVan>.Instance.CommandRouter.Get<ISettings>();
                                // Each name in the BetaFeatures list, which as written holds only
                                // "INetwork.OptimizeTraffic", is set to false through the
                                // ISettings router. Errors are caught and logged per feature, so
                                // one failure doesn't stop the remaining ones.
                                foreach (var feature in (string[])BetaFeatures.FeatureList)
                                {
                                    try
                                    {
                                        if (settings.SetValue((SettingsName)feature, false).IsFailed())
                                        {
                                            _Logger.Error($"Failed to turn off beta feature {feature}");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _Logger.Error($"Failed to turn off beta feature {feature}", ex);
                                    }
                                }
                            }

                            // Success is returned even when some sub-features could not be turned
                            // off; those failures show up only in the log.
                            return SettingsChangeResult.Success();
                        },
                    () => (bool)Settings.InternalBetaFeatures.Value,
                    new SettingsMetadata(
                        "Visibility for all Beta features",
                        new[] { Boolean.TrueString, Boolean.FalseString },
                        false,
                        false,
                        false)),
            }.Concat(
                SetupDisplayableElementSettings(
                    DisplayableElementType.Suggestions,
                    LorveVan.SupportedSuggestions))
                .Concat(
                    SetupDisplayableElementSettings(
                        DisplayableElementType.StickyBanners,
                        LorveVan.SupportedStickies)).ToArray();

        private static IEnumerable<ProxySettingsItem> SetupDisplayableElementSettings(
            DisplayableElementType type,
            IList<DisplayableElement> elements)
        {
            // Every early exit before the loop returns this empty list instead of throwing, so
            // ProxySettingsItems still holds at least the BetaFeatures item.
            var list = new List<ProxySettingsItem>();

            // Enum.GetName returns null for a value not defined in DisplayableElementType, so such
            // a value yields no items. Otherwise the name, for example "Suggestions", becomes the
            // prefix of every setting name built below.
            var displayableElementTypeString = Enum.GetName(typeof(DisplayableElementType), type);
            if (string.IsNullOrEmpty(displayableElementTypeString))
            {
                _Logger.Error($"Not supported type {type}");
                return list;
            }

            if (elements == null)
            {
                _Logger.Error($"{displayableElementTypeString} not loaded");
                return list;
            }

            // get a reference for dynamic types creation
            var configureSettingMethod = typeof(LorveVan).GetMethod("ConfigureSetting");
            // GetMethod(string) only finds public methods and throws AmbiguousMatchException if
            // more than one overload has this name.
            if (configureSettingMethod == null)
            {
                _Logger.Error($"Failed to get ConfigureSetting method");
                return list;
            }

            // this is being used to create type dynamically for sub features under Suggestions and Stickies 
            var assemblyName = new AssemblyName { Name = typeof(LorveVan).Namespace + "." + displayableElementTypeString };
            // A new run-only dynamic assembly is defined on each call, so suggestions and sticky
            // banners get separate modules. The same ID may therefore appear once under each
            // element type.
            var moduleBuilder = AppDomain.CurrentDomain
                .DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run)
                .DefineDynamicModule(displayableElementTypeString);

            // plugin is defined in dll which can't be accessed in this dll. Plugin with a generic class
            // is the only way to access Status property. THIS CORE DESIGN depends on these constrains:
            // 1. each suggestion/Sticky is defined with a unique ID
            // 2. the ID is the ClassName of the suggestion/Sticky
            // 3. Status contains the name Value in a public static class ConfigValue<Status>. And
            //    Status is always a enum type
            foreach (var element in elements)
            {
                if (string.IsNullOrEmpty(element.ID))
                {
                    _Logger.Warn("ID for " + displayableElementTypeString + " is missing. Skip the element.");
                    continue;
                }

                // dynamically create the type (same as a class name in dll) for plugin.ConfigureSetting<T>
                var statusType = moduleBuilder.DefineType(
                    element.ID,
                    TypeAttributes.Public).CreateType();

                // The emitted type is an empty public class used only as a generic argument, so
                // each ID yields a distinct closed Status<> type with its own statics. DefineType
                // throws ArgumentException for a name already defined in the module, so a
                // duplicate ID within one element type stops generation.
                var genericType = typeof(Status<>).MakeGenericType(statusType);

                // If the closed type has no public static Value, the element is skipped. Its empty
                // type has already been emitted, but ConfigureSetting is not called for it.
                var valueProperty = genericType.GetProperty("Value", BindingFlags.Public | BindingFlags.Static);
                if (valueProperty == null)
                {
                    _Logger.Error("Failed to get property Value from Status");
                    continue;
                }

                // Calls ConfigureSetting<T> on the plugin instance, with T being the closed
                // Status<> type and the element type name as its only argument. Invoke wraps any
                // exception the method throws in TargetInvocationException.
                configureSettingMethod.MakeGenericMethod(genericType).Invoke(
                    Plugin<LorveVan>.Instance,
                    new object[] { displayableElementTypeString });

                // this generic function is used to get/set status to all DisplayableElements
                var item = new ProxySettingsItem(
                    new SettingsName(
                        displayableElementTypeString + "." + element.ID + ".Status"),
                    (value) =>
                        {
                            // The stored status is read again through reflection on every set. The
                            // returned object is cast to ConfigValue<DisplayableElementStatus> and
                            // then converted to the enum.
                            var currentStatus = (DisplayableElementStatus)(ConfigValue<DisplayableElementStatus>)
                                                valueProperty.GetValue(null, null);
                            // Unboxing requires a boxed DisplayableElementStatus or its underlying
                            // integer type; a string here throws InvalidCastException.
                            var newStatus = (DisplayableElementStatus)value;
                            // Setting the value the element already has succeeds without writing
                            // anything.
                            if (currentStatus == newStatus)
                            {
                                return SettingsChangeResult.Success();
                            }

                            // Once an element is Disabled, this item can't move it to any other
                            // status. For example, with current Disabled and any different new
                            // value, the result is Fail(DisplayableElementDisabled) and the stored
                            // value stays as it was.
                            if (currentStatus == DisplayableElementStatus.Disabled)
                            {
                                return SettingsChangeResult.Fail(FailCode.DisplayableElementDisabled);
                            }

                            currentStatus = newStatus;
                            // Writes back through the static Value property after converting the
                            // enum to ConfigValue<DisplayableElementStatus>.
                            valueProperty.SetValue(null, (ConfigValue<DisplayableElementStatus>)currentStatus);
                            return SettingsChangeResult.Success();
                        },
                    () => (DisplayableElementStatus)
                          (ConfigValue<DisplayableElementStatus>)valueProperty.GetValue(
                              null,
                              null),
                    new SettingsMetadata(
                        element.ID + " Status for " + element.Category + " plugin",
                        Enum.GetNames(typeof(DisplayableElementStatus)),
                        false,
                        false,
                        false));

                // Setting names follow the pattern type.ID.field. For example, a suggestion with
                // ID Foo gives Suggestions.Foo.Status, and may also give Suggestions.Foo.URL,
                // Suggestions.Foo.Duration and Suggestions.Foo.Unit.
                list.Add(item);

                if (!string.IsNullOrEmpty(element.URL))
                {
                    // The setter ignores the value and reports success, and the getter returns the
                    // URL of the element captured by the lambda. Because element is a new variable
                    // on each foreach iteration, each lambda keeps its own element.
                    item = new ProxySettingsItem(
                        new SettingsName(
                            displayableElementTypeString + "." + element.ID + ".URL"),
                        (value) => SettingsChangeResult.Success(),
                        () => element.URL,
                        new SettingsMetadata(
                            "Url for " + element.ID + " in " + element.Category + " plugin",
                            null,
                            true,
                            false,
                            false));
                    list.Add(item);
                }

                // Duration follows the URL pattern: the item is added only when the string is
                // non-empty, and its setter accepts and discards any value.
                if (!string.IsNullOrEmpty(element.Duration))
                {
                    item = new ProxySettingsItem(
                        new SettingsName(
                            displayableElementTypeString + "." + element.ID + ".Duration"),
                        (value) => SettingsChangeResult.Success(),
                        () => element.Duration,
                        new SettingsMetadata(
                            "Duration for " + element.ID + " in " + element.Category + " plugin",
                            null,
                            true,
                            false,
                            false));
                    list.Add(item);
                }

                // Unit is handled the same way as Duration and URL.
                if (!string.IsNullOrEmpty(element.Unit))
                {
                    item = new ProxySettingsItem(
                        new SettingsName(
                            displayableElementTypeString + "." + element.ID + ".Unit"),
                        (value) => SettingsChangeResult.Success(),
                        () => element.Unit,
                        new SettingsMetadata(
                            "Unit for " + element.ID + " in " + element.Category + " plugin",
                            null,
                            true,
                            false,
                            false));
                    list.Add(item);
                }
            }

            // Elements skipped for a missing ID or Value property contribute no items. Each
            // element contributes at most four items: Status plus up to three optional fields.
            return list;
        }
    }
}
