/*
 * Builds a toast with a dropdown that offers to keep showing the message or stop showing it. An Ok
 * button carries the Suppression action name as its argument.
 */
using System;

namespace RalveZa.Contract.Toast
{
    public class SuppressionToastTemplate : ToastTemplate
    {
        private const string CONTINUE_TO_DISPLAY_THIS_MESSAGE = "Continue_To_Display_This_Message";

        private const string DO_NOT_DISPLAY_THIS_MESSAGE_AGAIN = "Do_Not_Display_This_Message_Again";

        public SuppressionToastTemplate(Guid id, string friendlyName, string contract, string title = null, string description = null)
        {
            _GenericToastTemplate = new GenericToastTemplate(id, friendlyName, contract, title, description, false);

            InitSuppressionOption();
        }

        private void InitSuppressionOption()
        {
            // The third argument names the continue item, the same id that the first entry below
            // uses.
            var dropdownModel = new ToastDropdownModel(
                GenericToastInputKey.SuppressionDropdown.ToString(),
                string.Empty,
                GenericToastDropdownItemKey.ContinueToDisplayThisMessage.ToString());
            // Item ids are the enum member names; for example, the second item's id is
            // "DoNotDisplayThisMessage".
            dropdownModel.DropdownItems.Add(new ToastDropdownItemModel()
            {
                ItemId = GenericToastDropdownItemKey.ContinueToDisplayThisMessage.ToString(),
                Text = CONTINUE_TO_DISPLAY_THIS_MESSAGE,
            });
            dropdownModel.DropdownItems.Add(new ToastDropdownItemModel()
            {
                ItemId = GenericToastDropdownItemKey.DoNotDisplayThisMessage.ToString(),
                Text = DO_NOT_DISPLAY_THIS_MESSAGE_AGAIN,
            });
            _GenericToastTemplate.AddDropdown(dropdownModel);
            _GenericToastTemplate.AddButton("Ok", GenericToastAction.Suppression.ToString(), ToastButtonType.Default);
        }
    }
}
