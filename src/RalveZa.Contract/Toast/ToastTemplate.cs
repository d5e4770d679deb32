/*
 * Abstract base for ready-made toasts: subclasses build a GenericToastTemplate in their
 * constructor and store it in the protected field, and every member here forwards to it, which in
 * turn forwards to the model. A value set here therefore lands on the same ToastNotificationModel
 * that ToToast returns. This class exposes no add methods, so buttons and inputs are added by
 * subclasses through the field.
 */
using System;
using System.Collections.Generic;

namespace RalveZa.Contract.Toast
{
    public abstract class ToastTemplate
    {
        /// <summary>
        /// Must be assigned by the subclass constructor before any member is used; until then every
        /// forwarding member throws NullReferenceException.
        /// </summary>
        protected GenericToastTemplate _GenericToastTemplate;

        /// <summary>
        /// Returns the live model of the wrapped template, not a copy.
        /// </summary>
        public ToastNotificationModel ToToast()
        {
            return _GenericToastTemplate.ToToast();
        }

        /// <summary>
        /// Each property below is a plain pass-through with no checks of its own; limits and
        /// defaults come from GenericToastTemplate and the model.
        /// </summary>
        public TimeSpan Expiry
        {
            get { return _GenericToastTemplate.Expiry; }
            set { _GenericToastTemplate.Expiry = value; }
        }

        /// <summary>
        /// RebootRequiredTemplate sets this to true during construction; a caller can still set it
        /// back afterwards.
        /// </summary>
        public bool ExpiresOnReboot
        {
            get { return _GenericToastTemplate.ExpiresOnReboot; }
            set { _GenericToastTemplate.ExpiresOnReboot = value; }
        }

        public bool SuppressPopup
        {
            get { return _GenericToastTemplate.SuppressPopup; }
            set { _GenericToastTemplate.SuppressPopup = value; }
        }

        public bool IsUpdate
        {
            get { return _GenericToastTemplate.IsUpdate; }
            set { _GenericToastTemplate.IsUpdate = value; }
        }

        public string Header
        {
            get { return _GenericToastTemplate.Header; }
            set { _GenericToastTemplate.Header = value; }
        }

        public ToastActionType ActionType
        {
            get { return _GenericToastTemplate.ActionType; }
            set { _GenericToastTemplate.ActionType = value; }
        }

        public ToastPriority Priority
        {
            get { return _GenericToastTemplate.Priority; }
            set { _GenericToastTemplate.Priority = value; }
        }

        public ToastScenarioOption ScenarioOption
        {
            get { return _GenericToastTemplate.ScenarioOption; }
            set { _GenericToastTemplate.ScenarioOption = value; }
        }

        public ToastDisplayDuration DisplayDuration
        {
            get { return _GenericToastTemplate.DisplayDuration; }
            set { _GenericToastTemplate.DisplayDuration = value; }
        }

        public string HeroImageId
        {
            get { return _GenericToastTemplate.HeroImageId; }
            set { _GenericToastTemplate.HeroImageId = value; }
        }

        public string LogoImageId
        {
            get { return _GenericToastTemplate.LogoImageId; }
            set { _GenericToastTemplate.LogoImageId = value; }
        }

        public ToastLogoImageHintCrop AppLogoHintCrop
        {
            get { return _GenericToastTemplate.AppLogoHintCrop; }
            set { _GenericToastTemplate.AppLogoHintCrop = value; }
        }

        public bool ShowTextWithoutLookingUpAppResourceDictionary
        {
            get { return _GenericToastTemplate.ShowTextWithoutLookingUpAppResourceDictionary; }
            set { _GenericToastTemplate.ShowTextWithoutLookingUpAppResourceDictionary = value; }
        }

        /// <summary>
        /// Defaults to DateTime.MinValue from the model.
        /// </summary>
        public DateTime DisplayTimestamp
        {
            get { return _GenericToastTemplate.DisplayTimestamp; }
            set { _GenericToastTemplate.DisplayTimestamp = value; }
        }

        public string AttributionText
        {
            get { return _GenericToastTemplate.AttributionText; }
            set { _GenericToastTemplate.AttributionText = value; }
        }

        /// <summary>
        /// These return the model's own collections, so entries added here appear in the model
        /// directly.
        /// </summary>
        public List<IToastGenericChild> VisualChildren =>
            _GenericToastTemplate.VisualChildren;

        public ToastNotificationDataModel NotificationData =>
        _GenericToastTemplate.NotificationData;

        public WordingTokenDictionaryDataModel WordingTokenDictionary =>
            _GenericToastTemplate.WordingTokenDictionary;
    }
}
