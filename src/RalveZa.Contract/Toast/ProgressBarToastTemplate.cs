/*
 * Builds a toast with a progress bar whose status, title, value and optional value text hold
 * binding keys, not values. The actual values go into the notification data under those same keys.
 * The state Updating marks the template as an update.
 */
using System;

namespace RalveZa.Contract.Toast
{
    public class ProgressBarToastTemplate : ToastTemplate
    {
        private const string PROGRESS_BAR_STATUS = "ProgressBarStatus";

        private const string PROGRESS_BAR_TITLE = "ProgressBarTitle";

        private const string PROGRESS_BAR_VALUE = "ProgressBarValue";

        private const string PROGRESS_BAR_VALUE_OVERRIDE = "ProgressBarValueOverride";

        public ProgressBarToastTemplate(Guid id, string friendlyName, string contract, string title, string description, ToastProgressBarState state, string buttonId = null, string buttonText = null, string titleInProgressBar = null, string status = null, double value = 0, string valueString = null)
        {
            _GenericToastTemplate = new GenericToastTemplate(id, friendlyName, contract, title, description, false)
            {
                IsUpdate = state == ToastProgressBarState.Updating
            };

            _GenericToastTemplate.VisualChildren.Add(new ToastAdaptiveProgressBar()
            {
                Status = PROGRESS_BAR_STATUS,
                Title = PROGRESS_BAR_TITLE,
                Value = PROGRESS_BAR_VALUE,
                ValueStringOverride = string.IsNullOrEmpty(valueString) ? string.Empty : PROGRESS_BAR_VALUE_OVERRIDE,
            });

            _GenericToastTemplate.NotificationData.Add(PROGRESS_BAR_STATUS, status);
            _GenericToastTemplate.NotificationData.Add(PROGRESS_BAR_TITLE, titleInProgressBar);
            _GenericToastTemplate.NotificationData.Add(PROGRESS_BAR_VALUE, value.ToString());
            if (!string.IsNullOrEmpty(valueString))
            {
                _GenericToastTemplate.NotificationData.Add(PROGRESS_BAR_VALUE_OVERRIDE, valueString);
            }

            // The button is added only when both id and text are non-empty; either one alone is
            // ignored.
            if (!string.IsNullOrEmpty(buttonId) && !string.IsNullOrEmpty(buttonText))
            {
                _GenericToastTemplate.AddButton(buttonText, buttonId.ToString(), ToastButtonType.Default);
            }
        }
    }
}
