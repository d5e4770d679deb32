/*
 * String dictionary that data contracts serialize with entries named NotificationData, each
 * holding Key and Value elements.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Toast
{
    [CollectionDataContract(ItemName = "NotificationData", KeyName = "Key", ValueName = "Value")]
    public class ToastNotificationDataModel : Dictionary<string, string>
    {
        public ToastNotificationDataModel()
        {
        }
    }
}
