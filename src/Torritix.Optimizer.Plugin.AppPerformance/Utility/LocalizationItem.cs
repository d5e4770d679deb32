/*
 * Holds one localized text with its language code, serialized to XML as a lang attribute holding
 * the code and element text holding the string.
 */
using System;
using System.Xml.Serialization;

namespace RalveZa.Plugin.AppPerformance.Utility
{
    [Serializable]
    public class LocalizationItem
    {
        [XmlAttribute(AttributeName = "lang")]
        public string Lang { get; set; }

        [XmlText]
        public string Text { get; set; }

        public LocalizationItem() { }

        public LocalizationItem(string lang, string text)
        {
            this.Lang = lang;
            this.Text = text;
        }
    }
} // namespace RalveZa.Plugin.AppPerformance.Utility
