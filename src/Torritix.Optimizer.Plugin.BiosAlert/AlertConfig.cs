/*
 * Deserialized root of the alert configuration XML. It holds the category rule list and the
 * message rule list, and lazily builds lookup dictionaries keyed by category name and by friendly
 * name. The dictionaries are cached on first access, so after either list changes ResetDictionary
 * must be called, or lookups keep seeing the old contents.
 */
using System;
using Torritix.Obviria.Logger;
using LorveVan;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert
{
    [Serializable, XmlRoot("Configuration")]
    public class AlertConfig
    {
        [XmlIgnore]
        private Dictionary<string, AlertCategory> _categoryDictionary;

        [XmlIgnore]
        private Dictionary<string, AlertMessage> _messageDictionary;

        [XmlIgnore]
        public Dictionary<string, AlertCategory> CategoryDictionary
        {
            // ToDictionary throws on a null or duplicate Category value, so each category entry in
            // the XML must be named and unique.
            get => _categoryDictionary ??=
                       AlertCategory.ToDictionary(t => t.Category, i => i);
        }

        [XmlIgnore]
        public Dictionary<string, AlertMessage> MessageDictionary
        {
            // The same rule holds for FriendlyName: a duplicate or missing name makes the first
            // lookup throw.
            get => _messageDictionary ??= AlertMessage.ToDictionary(t => t.FriendlyName, i => i);
        }

        public void ResetDictionary()
        {
            _categoryDictionary = null;
            _messageDictionary = null;
        }

        [XmlElement("AlertCategory")]
        public List<AlertCategory> AlertCategory { get; set; } = new List<AlertCategory>();

        [XmlElement("AlertMessage")]
        public List<AlertMessage> AlertMessage { get; set; } = new List<AlertMessage>();
    }
}
