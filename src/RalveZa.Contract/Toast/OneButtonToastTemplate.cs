/*
 * Builds a toast with a title, a description and one default button; buttonId must not be null
 * because its ToString is called.
 */
using System;

namespace RalveZa.Contract.Toast
{
    public class OneButtonToastTemplate : ToastTemplate
    {
        public OneButtonToastTemplate(Guid id, string friendlyName, string contract, string title, string description, string buttonId, string buttonText)
        {
            _GenericToastTemplate = new GenericToastTemplate(id, friendlyName, contract, title, description, false);
            _GenericToastTemplate.AddButton(buttonText, buttonId.ToString(), ToastButtonType.Default);
        }
    }
}
