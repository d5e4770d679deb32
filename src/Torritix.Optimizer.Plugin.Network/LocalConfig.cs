/*
 * Keeps two plugin settings, a string-to-string map and a list of ComplexItem, as JSON text under
 * the config keys "SimpleMap" and "ListOfObjects", and defines an SSID entry with an allowed flag.
 * Each public property serializes its value on set and deserializes the stored text on every get,
 * through a private ConfigValue<string> property that calls the base Get and Set.
 */
using Torritix.Obviria.Configuration;
using Torritix.Obviria.FrameworkCore.Serialization;
using Torritix.Obviria.FrameworkServices.Plugin;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NetworkPlugin
{
    /// <summary>
    /// The data contract names fix the serialized member names as "SSID" and "Allowed", so renaming
    /// the C# properties leaves stored data readable.
    /// </summary>
    [DataContract(Name = "APEntry")]
    internal class APEntry
    {
        public APEntry(string ssid, bool allowed)
        {
            this.SSID = ssid;
            this.Allowed = allowed;
        }

        [DataMember(Name = "SSID")]
        public string SSID { get; internal set; }

        [DataMember(Name = "Allowed")]
        public bool Allowed { get; set; }
    }

    internal sealed class LocalConfig : Config<LocalConfig>
    {
        /// <summary>
        /// Dictionary (stored in <see cref="SimpleMapJson"/>).
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> SimpleMap
        {
            get
            {
                // An empty stored string means nothing has been saved, so the getter returns null
                // instead of parsing.
                if (SimpleMapJson != String.Empty)
                {
                    return Json.Deserialize<System.Collections.Generic.Dictionary<string, string>>(SimpleMapJson);
                }

                return null;
            }

            // Assigning null stores ConfigValue<string>.Default rather than serialized JSON.
            set { SimpleMapJson = value != null ? (ConfigValue<string>)Json.Serialize<System.Collections.Generic.Dictionary<string, string>>(value) : ConfigValue<string>.Default; }
        }

        /// <summary>
        /// <see cref="SimpleMap"/> Dictionary in JSON format.
        /// </summary>
        private static ConfigValue<string> SimpleMapJson
        {
            // String.Empty is passed to Get, and the public getter checks for that same value.
            get { return Get<string>(String.Empty, "SimpleMap"); }
            set { Set<string>(value, "SimpleMap"); }
        }

        /// <summary>
        /// List (stored in <see cref="ListOfObjectsJson"/>).
        /// </summary>
        public static System.Collections.Generic.List<ComplexItem> ListOfObjects
        {
            get
            {
                // Same empty check as SimpleMap: an empty stored string makes the getter return
                // null.
                if (ListOfObjectsJson != String.Empty)
                {
                    return Json.Deserialize<System.Collections.Generic.List<ComplexItem>>(ListOfObjectsJson);
                }

                return null;
            }

            set { ListOfObjectsJson = value != null ? (ConfigValue<string>)Json.Serialize<System.Collections.Generic.List<ComplexItem>>(value) : ConfigValue<string>.Default; }
        }

        /// <summary>
        /// <see cref="ListOfObjects"/> in JSON format.
        /// </summary>
        private static ConfigValue<string> ListOfObjectsJson
        {
            get { return Get<string>(String.Empty, "ListOfObjects"); }
            set { Set<string>(value, "ListOfObjects"); }
        }
    }
}
