/*
 * Turns a ToastNotificationModel into labelled text by overriding AppendProperties from
 * PropertyBuilder: scalar fields are appended one each, and the four list fields are each
 * flattened by a helper into a multi-line block. Each helper starts with a line break so the list
 * begins on a new line, writes one labelled line per field and a blank line after each entry. Only
 * the fields named here are written; visual children, header, the display options and the
 * dictionaries are left out.
 */
using System;
using System.Text;

namespace RalveZa.Contract.Toast
{
    class ToastNotificationModelPropertyBuilder : PropertyBuilder
    {
        protected override void AppendProperties(object value)
        {
            // Any other object type, or null, gives null here, and then nothing is appended.
            ToastNotificationModel item = value as ToastNotificationModel;

            if (item != null)
            {
                // Guid.Empty is written as an empty string instead of its text form.
                AppendProperty("Id", (item.Id == Guid.Empty) ? string.Empty : item.Id.ToString());

                AppendProperty("FriendlyName", item.FriendlyName);

                AppendProperty("Contract", item.Contract);

                // Uses the default TimeSpan format, so three days becomes "3.00:00:00".
                AppendProperty("Expiry", item.Expiry.ToString());

                AppendProperty("HeroImageId", item.HeroImageId);
                AppendProperty("LogoImageId", item.LogoImageId);

                // Written as True or False.
                AppendProperty("ExpiresOnReboot", item.ExpiresOnReboot.ToString());

                AppendProperty("Dropdown", GetDropdown(item));

                AppendProperty("TextBoxes", GetTextBoxes(item));

                AppendProperty("Buttons", GetButtons(item));

                AppendProperty("ContextMenu", GetContextMenu(item));
            }
        }

        /// <summary>
        /// For each dropdown, writes Id, TitleId, the default item id and an Items line followed by
        /// the Id and Text of each item, then a blank line; unlike the other helpers it also adds a
        /// closing line break, so an empty list gives two line breaks.
        /// </summary>
        private string GetDropdown(ToastNotificationModel item)
        {
            StringBuilder dropdowns = new StringBuilder(Environment.NewLine);

            foreach (ToastDropdownModel dropdown in item.Dropdowns)
            {
                dropdowns.Append("Id: ");
                dropdowns.Append(dropdown.DropdownId);
                dropdowns.Append(Environment.NewLine);

                dropdowns.Append("TitleId: ");
                dropdowns.Append(dropdown.DropdownTitleId);
                dropdowns.Append(Environment.NewLine);

                dropdowns.Append("DropdownDefaultSelectionBoxItemId: ");
                dropdowns.Append(dropdown.DropdownDefaultSelectionBoxItemId);
                dropdowns.Append(Environment.NewLine);

                dropdowns.Append("Items: ");
                dropdowns.Append(Environment.NewLine);

                foreach (ToastDropdownItemModel dropdownItem in dropdown.DropdownItems)
                {
                    dropdowns.Append("Id: ");
                    dropdowns.Append(dropdownItem.ItemId);
                    dropdowns.Append(Environment.NewLine);

                    dropdowns.Append("Text: ");
                    dropdowns.Append(dropdownItem.Text);
                    dropdowns.Append(Environment.NewLine);
                }

                dropdowns.Append(Environment.NewLine);
            }

            dropdowns.Append(Environment.NewLine);

            return dropdowns.ToString();
        }

        /// <summary>
        /// Writes Id, Title, PlaceholderText and DefaultText for each box; a null value leaves just
        /// the label, for example "DefaultText: ".
        /// </summary>
        private string GetTextBoxes(ToastNotificationModel item)
        {
            StringBuilder textBoxes = new StringBuilder(Environment.NewLine);

            foreach (ToastTextBoxModel textBox in item.TextBoxes)
            {
                textBoxes.Append("Id: ");
                textBoxes.Append(textBox.Id);
                textBoxes.Append(Environment.NewLine);

                textBoxes.Append("Title: ");
                textBoxes.Append(textBox.Title);
                textBoxes.Append(Environment.NewLine);

                textBoxes.Append("PlaceholderText: ");
                textBoxes.Append(textBox.PlaceholderText);
                textBoxes.Append(Environment.NewLine);

                textBoxes.Append("DefaultText: ");
                textBoxes.Append(textBox.DefaultText);
                textBoxes.Append(Environment.NewLine);

                textBoxes.Append(Environment.NewLine);
            }

            return textBoxes.ToString();
        }

        /// <summary>
        /// Only Id and Text are written; the button type is left out. One button with id RestartNow
        /// and text X gives a line break, "Id: RestartNow", "Text: X" and a blank line.
        /// </summary>
        private string GetButtons(ToastNotificationModel item)
        {
            StringBuilder buttons = new StringBuilder(Environment.NewLine);

            foreach (ToastButtonModel button in item.Buttons)
            {
                buttons.Append("Id: ");
                buttons.Append(button.Id);
                buttons.Append(Environment.NewLine);

                buttons.Append("Text: ");
                buttons.Append(button.Text);
                buttons.Append(Environment.NewLine);

                buttons.Append(Environment.NewLine);
            }

            return buttons.ToString();
        }

        /// <summary>
        /// Same layout as the buttons block, one Id and Text pair per menu item; an empty menu
        /// gives a single line break.
        /// </summary>
        private string GetContextMenu(ToastNotificationModel item)
        {
            StringBuilder contextMenuItems = new StringBuilder(Environment.NewLine);

            foreach (ToastContextMenuItemModel contextMenuItem in item.ContextMenu)
            {
                contextMenuItems.Append("Id: ");
                contextMenuItems.Append(contextMenuItem.Id);
                contextMenuItems.Append(Environment.NewLine);

                contextMenuItems.Append("Text: ");
                contextMenuItems.Append(contextMenuItem.Text);
                contextMenuItems.Append(Environment.NewLine);

                contextMenuItems.Append(Environment.NewLine);
            }

            return contextMenuItems.ToString();
        }
    }
}
