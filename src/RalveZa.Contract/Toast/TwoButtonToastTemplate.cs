/*
 * Toast with a title, a description and two default-type buttons added in order, first then
 * second.
 */
using System;

namespace RalveZa.Contract.Toast
{
    public class TwoButtonToastTemplate : ToastTemplate
    {
        public TwoButtonToastTemplate(Guid id,
            string friendlyName,
            string contract,
            string title,
            string description,
            string buttonId1,
            string buttonText1,
            string buttonId2,
            string buttonText2)
        {
            _GenericToastTemplate = new GenericToastTemplate(
                id,
                friendlyName,
                contract,
                title,
                description,
                false);

            // AddButton returns false for an empty text or id, and the result is not checked, so
            // such a button is simply left out.
            _GenericToastTemplate.AddButton(buttonText1, buttonId1, ToastButtonType.Default);
            _GenericToastTemplate.AddButton(buttonText2, buttonId2, ToastButtonType.Default);
        }
    }
}
