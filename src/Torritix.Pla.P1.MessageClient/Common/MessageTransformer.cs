using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using Torritix.Pla.P1.Common.Dto;

namespace Torritix.Pla.P1.Common
{
    /// <summary>
    /// Turns event messages (flat JSON objects) into field lists and back.
    /// </summary>
    public static class MessageTransformer
    {
        /// <summary>
        /// Sets the value of the field <paramref name="name"/>; adds the field when it is missing and <paramref name="addIfMissing"/> is set.
        /// </summary>
        public static void FieldsUpdate(List<JsonFieldItem> fields, string name, string value, bool isJson, bool addIfMissing)
        {
            JsonFieldItem field = fields.FirstOrDefault(f => f.Name == name);
            if (field == null)
            {
                if (!addIfMissing)
                {
                    return;
                }

                field = new JsonFieldItem { Name = name };
                fields.Add(field);
            }

            field.Value = value;
            field.IsJson = isJson;
        }

        public static string FieldsToMessage(List<JsonFieldItem> fields)
        {
            JObject message = new JObject();
            foreach (JsonFieldItem field in fields)
            {
                message[field.Name] = field.IsJson && !string.IsNullOrEmpty(field.Value) ? JToken.Parse(field.Value) : new JValue(field.Value);
            }

            return message.ToString(Formatting.None);
        }

        public static List<JsonFieldItem> MessageToFields(string message)
        {
            return JObject.Parse(message).Properties().Select(ToField).ToList();
        }

        public static List<JsonFieldItem> MessageToSecureFields(SecureString message)
        {
            return MessageToFields(new NetworkCredential(string.Empty, message).Password);
        }

        /// <summary>
        /// The fields of an event value that is itself a JSON object (a complex event's "EV").
        /// </summary>
        public static List<JsonFieldItem> EventValueToFields(string eventValue)
        {
            return MessageToFields(eventValue);
        }

        public static string ValueFromFields(List<JsonFieldItem> fields, string name)
        {
            return fields.FirstOrDefault(f => f.Name == name)?.Value;
        }

        public static List<JsonFieldItem> RemoveField(List<JsonFieldItem> fields, string name)
        {
            return fields.Where(f => f.Name != name).ToList();
        }

        /// <summary>
        /// Adds the properties of <paramref name="addition"/> to <paramref name="message"/>, replacing those of the same name.
        /// </summary>
        public static string JsonAddUpdate(string message, string addition)
        {
            JObject result = JObject.Parse(message);
            foreach (JProperty property in JObject.Parse(addition).Properties())
            {
                result[property.Name] = property.Value;
            }

            return result.ToString(Formatting.None);
        }

        private static JsonFieldItem ToField(JProperty property)
        {
            bool isJson = property.Value.Type == JTokenType.Object || property.Value.Type == JTokenType.Array;

            return new JsonFieldItem
            {
                Name = property.Name,
                Value = isJson ? property.Value.ToString(Formatting.None) : (string)property.Value,
                IsJson = isJson
            };
        }
    }
}
