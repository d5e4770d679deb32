/*
 * Builds one ToastNotificationModel step by step: the constructor creates the model and adds the
 * title and description as text children, the Add methods append inputs, buttons and context-menu
 * items under shared caps, and the properties read and write straight through to the model. Every
 * Add method returns false instead of throwing when a cap is reached or required text is missing,
 * and leaves the model unchanged in that case. ToToast hands back the same model instance, so
 * anything set on the template afterwards still shows up in it.
 */
using System;
using System.Collections.Generic;

namespace RalveZa.Contract.Toast
{
    public class GenericToastTemplate
    {
        /// <summary>
        /// The single model that every member reads and writes; it is created once in the
        /// constructor and never replaced.
        /// </summary>
        private readonly ToastNotificationModel _ToastNotificationModel;

        private readonly TimeSpan _MaxExpiry = new TimeSpan(3, 0, 0, 0, 0);

        public GenericToastTemplate(
            Guid id,
            string friendlyName,
            string contract,
            string title,
            string description,
            bool isWithdrawal = false)
        {
            _ToastNotificationModel = new ToastNotificationModel(id, friendlyName, contract, isWithdrawal);

            // Title goes in first and description second, so the visual children keep that order;
            // a null or empty string adds no child, so a template with neither starts with an
            // empty list.
            if (!string.IsNullOrEmpty(title))
            {
                _ToastNotificationModel.VisualChildren.Add(new ToastAdaptiveText()
                {
                    Text = title
                });
            }

            if (!string.IsNullOrEmpty(description))
            {
                _ToastNotificationModel.VisualChildren.Add(new ToastAdaptiveText()
                {
                    Text = description
                });
            }
        }

        /// <summary>
        /// Returns the live model rather than a copy, so callers and this template share it.
        /// </summary>
        public ToastNotificationModel ToToast()
        {
            return _ToastNotificationModel;
        }

        /// <summary>
        /// Adds a text box unless five inputs already exist; none of the strings is checked for
        /// emptiness, so id, title and placeholder may be null.
        /// </summary>
        public bool AddTextBox(
            string title,
            string id,
            string placeholderText,
            string defaultText = null)
        {
            if (!CanAddInput())
            {
                return false;
            }

            ToastTextBoxModel textBox = new ToastTextBoxModel()
            {
                Id = id,
                Title = title,
                PlaceholderText = placeholderText,
                DefaultText = defaultText
            };

            _ToastNotificationModel.TextBoxes.Add(textBox);

            return true;
        }

        /// <summary>
        /// Shares the five-input cap with text boxes; the dropdown is added as the same object, so
        /// later changes to its items list still apply.
        /// </summary>
        public bool AddDropdown(ToastDropdownModel dropdownModel)
        {
            if (!CanAddInput())
            {
                return false;
            }

            _ToastNotificationModel.Dropdowns.Add(dropdownModel);

            return true;
        }

        /// <summary>
        /// Checks the action cap first, then requires non-empty text and id only for Default
        /// buttons; other button types may leave either empty. Example: with three buttons and two
        /// menu items, any call returns false.
        /// </summary>
        public bool AddButton(
            string text,
            string id,
            ToastButtonType buttonType = ToastButtonType.Default)
        {
            if (!CanAddAction())
            {
                return false;
            }

            if ((buttonType == ToastButtonType.Default)
                && (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(id)))
            {
                return false;
            }

            ToastButtonModel button = new ToastButtonModel()
            {
                Type = buttonType,
                Id = id,
                Text = text
            };

            _ToastNotificationModel.Buttons.Add(button);

            return true;
        }

        /// <summary>
        /// Counts against the same five-action cap as buttons and, unlike AddButton, always
        /// requires non-empty text and id.
        /// </summary>
        public bool AddContextMenuItem(
            string text,
            string id)
        {
            if (!CanAddAction())
            {
                return false;
            }

            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(id))
            {
                return false;
            }

            ToastContextMenuItemModel menuItem = new ToastContextMenuItemModel()
            {
                Id = id,
                Text = text
            };

            _ToastNotificationModel.ContextMenu.Add(menuItem);

            return true;
        }

        /// <summary>
        /// Pass-through to the model, whose default is three days; the value is stored without a
        /// range check.
        /// </summary>
        public TimeSpan Expiry
        {
            get { return _ToastNotificationModel.Expiry; }
            set { _ToastNotificationModel.Expiry = value; }
        }

        public bool ExpiresOnReboot
        {
            get { return _ToastNotificationModel.ExpiresOnReboot; }
            set { _ToastNotificationModel.ExpiresOnReboot = value; }
        }

        public bool SuppressPopup
        {
            get { return _ToastNotificationModel.SuppressPopup; }
            set { _ToastNotificationModel.SuppressPopup = value; }
        }

        public bool IsUpdate
        {
            get { return _ToastNotificationModel.IsUpdate; }
            set { _ToastNotificationModel.IsUpdate = value; }
        }

        public string Header
        {
            get { return _ToastNotificationModel.Header; }
            set { _ToastNotificationModel.Header = value; }
        }

        public ToastActionType ActionType
        {
            get { return _ToastNotificationModel.ActionType; }
            set { _ToastNotificationModel.ActionType = value; }
        }

        public ToastPriority Priority
        {
            get { return _ToastNotificationModel.Priority; }
            set { _ToastNotificationModel.Priority = value; }
        }

        public ToastScenarioOption ScenarioOption
        {
            get { return _ToastNotificationModel.ScenarioOption; }
            set { _ToastNotificationModel.ScenarioOption = value; }
        }

        public ToastDisplayDuration DisplayDuration
        {
            get { return _ToastNotificationModel.DisplayDuration; }
            set { _ToastNotificationModel.DisplayDuration = value; }
        }

        public string HeroImageId
        {
            get { return _ToastNotificationModel.HeroImageId; }
            set { _ToastNotificationModel.HeroImageId = value; }
        }

        public string LogoImageId
        {
            get { return _ToastNotificationModel.LogoImageId; }
            set { _ToastNotificationModel.LogoImageId = value; }
        }

        public ToastLogoImageHintCrop AppLogoHintCrop
        {
            get { return _ToastNotificationModel.AppLogoHintCrop; }
            set { _ToastNotificationModel.AppLogoHintCrop = value; }
        }

        public bool ShowTextWithoutLookingUpAppResourceDictionary
        {
            get { return _ToastNotificationModel.ShowTextWithoutLookingUpAppResourceDictionary; }
            set { _ToastNotificationModel.ShowTextWithoutLookingUpAppResourceDictionary = value; }
        }

        public DateTime DisplayTimestamp
        {
            get { return _ToastNotificationModel.DisplayTimestamp; }
            set { _ToastNotificationModel.DisplayTimestamp = value; }
        }

        public string AttributionText
        {
            get { return _ToastNotificationModel.AttributionText; }
            set { _ToastNotificationModel.AttributionText = value; }
        }

        public string Url
        {
            get { return _ToastNotificationModel.Url; }
            set { _ToastNotificationModel.Url = value; }
        }

        /// <summary>
        /// These three return the model's own collections, so callers add entries to them directly
        /// rather than through a setter.
        /// </summary>
        public List<IToastGenericChild> VisualChildren =>
            _ToastNotificationModel.VisualChildren;

        public ToastNotificationDataModel NotificationData =>
            _ToastNotificationModel.NotificationData;

        public WordingTokenDictionaryDataModel WordingTokenDictionary =>
            _ToastNotificationModel.WordingTokenDictionary;

        /// <summary>
        /// True while dropdowns plus text boxes total fewer than five; for example, 2 dropdowns and
        /// 2 text boxes give 4 &lt; 5, so one more input fits, then the sum is 5 and further adds
        /// fail.
        /// </summary>
        private bool CanAddInput()
        {
            return (_ToastNotificationModel.Dropdowns.Count
                + _ToastNotificationModel.TextBoxes.Count) < 5;
        }

        /// <summary>
        /// Same rule for actions: buttons plus context-menu items must total fewer than five before
        /// another is added.
        /// </summary>
        private bool CanAddAction()
        {
            return (_ToastNotificationModel.Buttons.Count
                + _ToastNotificationModel.ContextMenu.Count) < 5;
        }
    }
}
