/*
 * Data contract holding everything about one toast: identity set once in the constructor, display
 * options, and the lists of text, inputs, buttons and menu items. Setters are protected or
 * internal, so code outside this assembly cannot assign them except from a subclass;
 * GenericToastTemplate writes them here, and the collections change by adding to them rather than
 * replacing them. The type converter attribute pairs the model with
 * ToastNotificationModelPropertyBuilder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [Serializable]
    [DataContract(Name = "ToastNotificationModel")]
    [TypeConverter(typeof(ObjectToStringConverter<ToastNotificationModel, ToastNotificationModelPropertyBuilder>))]
    public class ToastNotificationModel
    {
        private const string DEFAULT_TITLE_ID = "Toast_Default_Title";
        private const string DEFAULT_DESCRIPTION_ID = "Toast_Default_Description";
        private const string DEFAULT_HEADER_ID = "AppName";

        /// <summary>
        /// Only identity is set here; the defaults below come from property initializers that run
        /// as part of this constructor.
        /// </summary>
        public ToastNotificationModel(
            Guid id,
            string friendlyName,
            string contract,
            bool isWithdrawal = false)
        {
            Id = id;
            FriendlyName = friendlyName;
            Contract = contract;
            IsWithdrawal = isWithdrawal;
        }

        # region toast instance data

        /// <summary>
        /// Identity fields have protected setters, so they stay as constructed unless a subclass
        /// changes them.
        /// </summary>
        [DataMember(Name = "Id")]
        public Guid Id { get; protected set; }

        [DataMember(Name = "FriendlyName")]
        public string FriendlyName { get; protected set; }

        [DataMember(Name = "Contract")]
        public string Contract { get; protected set; }

        [DataMember(Name = "IsWithdrawal")]
        public bool IsWithdrawal { get; protected set; }

        # endregion

        # region toast model properties

        [DataMember(Name = "Expiry")]
        public TimeSpan Expiry { get; internal set; } = new TimeSpan(3, 0, 0, 0);

        [DataMember(Name = "Header")]
        public string Header { get; internal set; }

        /// <summary>
        /// Text children in insertion order; GenericToastTemplate puts the title before the
        /// description.
        /// </summary>
        [DataMember(Name = "VisualChildren")]
        public List<IToastGenericChild> VisualChildren { get; protected set; } =
            new List<IToastGenericChild>();

        /// <summary>
        /// Enum options keep the default value of their type until set through a template.
        /// </summary>
        [DataMember(Name = "ScenarioOption")]
        public ToastScenarioOption ScenarioOption { get; internal set; }

        [DataMember(Name = "ActionType")]
        public ToastActionType ActionType { get; internal set; }

        [DataMember(Name = "DisplayDuration")]
        public ToastDisplayDuration DisplayDuration { get; internal set; }

        [DataMember(Name = "SuppressPopup")]
        public bool SuppressPopup { get; internal set; }

        [DataMember(Name = "IsUpdate")]
        public bool IsUpdate { get; internal set; }

        [DataMember(Name = "HeroImageId")]
        public string HeroImageId { get; internal set; }

        [DataMember(Name = "LogoImageId")]
        public string LogoImageId { get; internal set; }

        [DataMember(Name = "AppLogoHintCrop")]
        public ToastLogoImageHintCrop AppLogoHintCrop { get; internal set; }

        /// <summary>
        /// Dropdowns and TextBoxes together are capped at five by GenericToastTemplate, as are
        /// Buttons and ContextMenu together; the lists themselves enforce no limit.
        /// </summary>
        [DataMember(Name = "Dropdowns")]
        public List<ToastDropdownModel> Dropdowns { get; protected set; } =
            new List<ToastDropdownModel>();

        [DataMember(Name = "TextBoxes")]
        public List<ToastTextBoxModel> TextBoxes { get; protected set; } =
            new List<ToastTextBoxModel>();

        [DataMember(Name = "Buttons")]
        public List<ToastButtonModel> Buttons { get; protected set; } =
            new List<ToastButtonModel>();

        [DataMember(Name = "ContextMenu")]
        public List<ToastContextMenuItemModel> ContextMenu { get; protected set; } =
            new List<ToastContextMenuItemModel>();

        [DataMember(Name = "ExpiresOnReboot")]
        public bool ExpiresOnReboot { get; internal set; }

        /// <summary>
        /// NotificationData and WordingTokenDictionary start as empty dictionaries and are filled
        /// by adding keys; adding a duplicate key through Add throws, as with any Dictionary.
        /// </summary>
        [DataMember(Name = "NotificationData")]
        public ToastNotificationDataModel NotificationData { get; protected set; } =
            new ToastNotificationDataModel();

        [DataMember(Name = "Priority")]
        public ToastPriority Priority { get; internal set; }

        [DataMember(Name = "ShowTextWithoutLookingUpAppResourceDictionary")]
        public bool ShowTextWithoutLookingUpAppResourceDictionary { get; internal set; }

        [DataMember(Name = "WordingTokenDictionary")]
        public WordingTokenDictionaryDataModel WordingTokenDictionary { get; protected set; } =
            new WordingTokenDictionaryDataModel();

        /// <summary>
        /// Starts at DateTime.MinValue until a template assigns a time.
        /// </summary>
        [DataMember(Name = "DisplayTimestamp")]
        public DateTime DisplayTimestamp { get; internal set; } = DateTime.MinValue;

        [DataMember(Name = "AttributionText")]
        public string AttributionText { get; internal set; }

        [DataMember(Name = "Url")]
        public string Url { get; internal set; }

        # endregion
    }
}
