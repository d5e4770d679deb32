using System;
using System.Linq;
using Torritix.Obviria.FrameworkCore;
using RalveZa.Cli.Exceptions;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace RalveZa.Cli
{
    /// <summary>
    /// Summary for Settings
    /// </summary>    
    internal abstract class SettingsAction : BaseAction
    {
        /// <summary>
        /// Set a value of setting item by its name
        /// </summary>
        /// <param name="name">name of the setting item</param>
        /// <param name="value">value</param>
        /// <returns>Result of the operation</returns>
        private static Result SetValue(SettingsName name, object value)
        {
            return (Result) InvokeContractMethod("ISettings", "SetValue", new object[] { name, value });
        }

        /// <summary>
        /// Set metadata of setting item by its name
        /// </summary>
        /// <param name="name">name of the setting item</param>
        /// <param name="metadata">SettingsBaseItemMetadata</param>
        private static void SetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
        {
            InvokeContractMethod("ISettings", "SetMetadata", new object[] { name, metadata });
        }

        /// <summary>
        /// Get setting item list
        /// </summary>
        /// <param name="pattern">setting name filter (wildcard only)</param>
        /// <returns>IReadOnlyList of <see cref="SettingsItem"/></returns>
        private static IReadOnlyList<SettingsItem> GetItemList(string pattern = "*")
        {
            return (IReadOnlyList<SettingsItem>)InvokeContractMethod("ISettings", "GetItemList", new object[] {pattern});
        }

        /// <summary>
        /// Get setting item by its name
        /// </summary>
        /// <param name="settingsName">name of the setting item</param>
        /// <returns><see cref="SettingsItem"/></returns>
        private static SettingsItem GetItem(string settingsName)
        {
            return (SettingsItem)InvokeContractMethod("ISettings", "GetItem", new object[] { new SettingsName(settingsName) });
        }

        /// <summary>
        /// Get category list, category means contract name
        /// </summary>
        /// <returns>List of category name</returns>
        public IReadOnlyList<string> GetCategoryList()
        {
            return GetItemList()
                .Where(item => !string.IsNullOrEmpty(item.Name.Invariant.ToString().Split('.')[0]))
                .Select(item => Regex.Replace(item.Name.Invariant.ToString().Split('.')[0], "^I", "")).Distinct()
                .ToList();
        }

        /// <summary>
        /// Get all setting items
        /// </summary>
        /// <returns>List of SettingsItem</returns>
        public IReadOnlyList<SettingsItem> GetAllItems()
        {
            return GetItemList()
                .Where(item => !string.IsNullOrEmpty(item.Name.Invariant.ToString().Split('.')[0]))
                .ToList();
        }

        protected SettingsAction(CommandOptionRule commandOptionRule)
            : base(commandOptionRule) { }

        /// <summary>
        /// case insensitive lambda
        /// </summary>
        /// <param name="categoryName">category name</param>
        /// <returns>category name in correct case</returns>
        private static string GetContrastIgnoreCase(string categoryName)
        {
            categoryName = "I" + categoryName;
            var assembly = AppDomain.CurrentDomain.GetAssemblies().Where(assembly => assembly.GetName().Name == "RalveZa.Contract").FirstOrDefault();

            if(assembly == null)
            {
                return categoryName;
            }

            var contract = assembly.GetTypes().Where(item => item.IsInterface && item.GetInterfaces().Any(subItem => subItem == typeof(IContract))).ToList().Where(contractType => string.Equals(categoryName, contractType.Name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

            if(contract == null)
            {
                return categoryName;
            }

            return contract.Name;
        }

        /// <summary>
        /// Change setting name to valid name (uppercase contract name)
        /// e.g. idriverupdate.ButtonDsiplay -> IDriverUpdate.ButtonDsiplay
        /// </summary>
        /// <param name="settingName">setting name</param>
        /// <returns>adjusted setting name</returns>
        private static string AdjustSettingName(string settingName)
        {
            CheckSettingItemName(settingName);
            var nameSlices = settingName.Split('.');
            nameSlices[0] = GetContrastIgnoreCase(nameSlices[0]);
            return string.Join(".", nameSlices);
        }

        /// <summary>
        /// Check setting name
        /// </summary>
        /// <param name="settingItemName">Setting Item Name</param>
        private static void CheckSettingItemName(string settingItemName)
        {
            var nameSlices = settingItemName.Split('.');

            if (nameSlices.Length < 2  || nameSlices.Any(slice => string.IsNullOrEmpty(slice)) // category name and value name cannot be empty
                || (nameSlices.Length == 4 && nameSlices[0] == "LorveVan" && (nameSlices[1] == "Suggestions" || nameSlices[1] == "StickyBanners"))) // special case for suggestions
            {
                throw new InvalidValueProvidedException($"Setting property \"{settingItemName}\" not found");
            }
        }

        /// <summary>
        /// Get wild card pattern
        /// </summary>
        /// <param name="settingName">setting name</param>
        /// <returns>wild card pattern</returns>
        private static string GetSettingPattern(string settingName)
        {
            var nameSlices = settingName.Split('.');
            nameSlices[nameSlices.Length - 1] = "*";
            return string.Join(".", nameSlices);
        }

        /// <summary>
        /// Get setting item by its name, ignore case if user enter irregular category name
        /// </summary>
        /// <param name="name">name of the setting</param>
        /// <returns>SettingsItem of the given name</returns>
        public SettingsItem GetItemIgnoreCase(string name)
        {
            var settingName = AdjustSettingName(name);
            var item = GetItemList(GetSettingPattern(settingName)).FirstOrDefault(item => string.Equals(item.Name.Invariant.ToString(), settingName, StringComparison.OrdinalIgnoreCase));

            // in case that we cannot find it by wild card, which means the setting might not be registered
            if (item == null)
            {
                item = GetItem(settingName);
            }
            return item;
        }

        /// <summary>
        /// Get setting item list by category, ignore case, the output might not work well due to the invalid rule of command line
        /// e.g. --getitem=idriverupdate.value -> NOT OK
        /// </summary>
        /// <param name="category">category name</param>
        /// <returns>the list of setting items of given category</returns>
        public IReadOnlyList<SettingsItem> GetItemListByCategory(string category)
        {
            var contractName = GetContrastIgnoreCase(category);
            return GetItemList(contractName + ".*")
                .Where(item => string.Equals(item.Name.Invariant.ToString().Split('.')[0], contractName, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        /// <summary>
        /// Set setting value by its name
        /// </summary>
        /// <param name="name">name of the setting item</param>
        /// <param name="value">value</param>
        /// <returns>ok or failed message</returns>
        public Result SetItemValue(string name, object value)
        {
            var settingName = AdjustSettingName(name);
            var item = GetItemList(GetSettingPattern(settingName)).Where(x=>!x.Metadata.IsInternal).FirstOrDefault(item => string.Equals(item.Name.Invariant.ToString(), settingName, StringComparison.OrdinalIgnoreCase));

            if(item == null)
            {
                item = GetItem(settingName);
                if(item == null)
                {
                    return SettingsChangeResult.Fail(FailCode.MissingSettingsName, supplemental: "The setting name may be invalid or not present at this time because the parent feature has been disabled.");
                }
            }

            if (item.Metadata.IsReadOnly)
            {
                return SettingsChangeResult.ReadOnly();
            }

            var valueString = value.ToString();

            if (item.Value.Invariant is bool && "true".Equals(valueString, StringComparison.OrdinalIgnoreCase))
            {
                var betaFeaturesList = (string[])InvokeContractMethod("ILorveVan", "RetrieveBetaFeaturesList", new object[] { });
                if (betaFeaturesList.Any(feature => feature.Equals(settingName, StringComparison.OrdinalIgnoreCase)))
                {
                    // Get the Beta Setting
                    var betaSetting = GetItem("ILorveVan.BetaFeatures");
                    var betaEnabled = (bool)betaSetting.Value.Invariant;

                    if (!betaEnabled)
                    {
                        return SettingsChangeResult.Fail(FailCode.BetaFeaturesDisabled);
                    }
                }
            }

            // if the value type is string, check if any supported value matches the given one, if so, extract it from the supported values so you get a matching case
            // e.g. getitem=iautotuneppm.autotuneppmsupported , then set value as true (user says Y in CLI) , if SettingsIem allows true, the value will be "true"
            if (item.Value.Invariant is string)
            {
                if (item.Metadata.SupportedValues != null)
                {
                    var supportedValues = item.Metadata.SupportedValues.Select(v => v.Invariant).ToList();
                    var index = supportedValues.FindIndex(x => x.Equals(valueString, StringComparison.OrdinalIgnoreCase));
                    if (index == -1)
                    {
                        return SettingsChangeResult.Fail(FailCode.UnsupportedValue, supplemental: $"Value ({value}) does not match any of the supported values");
                    }
                    value = supportedValues[index];
                }
            }
            else if(item.Value.Invariant != null)
            {
                var converter = TypeDescriptor.GetConverter(item.Value.Invariant.GetType());
                try
                {
                    value = converter.ConvertFromString(valueString);
                }
                catch(Exception e)
                {
                    throw new InvalidValueProvidedException(e.Message);
                }
            }

            return SetValue(item.Name.Invariant, value);
        }

        /// <summary>
        /// Lock or unlock a setting by its name
        /// </summary>
        /// <param name="name">setting item name</param>
        /// <param name="isLock">true to lock, false to unlock</param>
        public Result LockItem(string name, bool isLock)
        {
            var settingName = AdjustSettingName(name);
            var item = GetItemList(GetSettingPattern(settingName)).Where(x => !x.Metadata.IsInternal).FirstOrDefault(item => string.Equals(item.Name.Invariant.ToString(), settingName, StringComparison.OrdinalIgnoreCase));

            if (item == null)
            {
                item = GetItem(settingName);
                if (item == null)
                {
                    return SettingsChangeResult.Fail(FailCode.MissingSettingsName, supplemental: "The setting name may be invalid or not present at this time because the parent feature has been disabled.");
                }
            }

            if (item.Metadata.IsReadOnly)
            {
                return SettingsChangeResult.ReadOnly();
            }

            SetMetadata(item.Name.Invariant, new SettingsBaseItemMetadata(default(Optional<string>), default(Optional<string[]>), default(Optional<bool>), default(Optional<bool>), isLock));
            return SettingsChangeResult.Success();
        }
    }
}
