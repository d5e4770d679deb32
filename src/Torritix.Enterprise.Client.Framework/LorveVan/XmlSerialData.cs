using System;
using System.Xml.Serialization;

namespace LorveVan
{
    /// <summary>
    /// the class ValueList holding a list of policy values for XML serialization
    /// </summary>
    [Serializable]
    public class ValueList
    {
        /// <summary>
        /// Construct the ValueList
        /// </summary>
        public ValueList()
        {
        }

        /// <summary>
        /// Construct the ValueList by specifying the list of values to hold
        /// </summary>
        /// <param name="values">List of value names</param>
        public ValueList(System.Collections.Generic.List<Value> values)
        {
            // Stored by reference, so later changes to the caller's list appear in the serialized
            // output.
            Values = values;
        }

        /// <summary>
        /// XmlElement
        /// </summary>
        [XmlElement("Value")]
        public System.Collections.Generic.List<Value> Values
        {
            // XmlElement on a list writes each item as its own Value element directly inside the
            // owner, with no wrapper element; a null list writes nothing.
            set;
            get;
        }
    }

    /// <summary>
    /// the class Value containing the policy value for XML serialization
    /// </summary>
    [Serializable]
    public class Value
    {
        /// <summary>
        /// Construct the Value
        /// </summary>
        public Value()
        {
        }

        /// <summary>
        /// Construct the Value by specifying its text value
        /// </summary>
        /// <param name="text">The text value of the policy</param>
        public Value(string text)
        {
            Text = text;
        }

        /// <summary>
        /// XmlText
        /// </summary>
        [XmlText]
        public string Text
        {
            // Serialized as element content, so new Value("on") becomes <Value>on</Value>.
            set;
            get;
        }
    }

    /// <summary>
    /// the class Property containing the policy element for XML serialization
    /// </summary>
    [Serializable]
    public class Property
    {
        /// <summary>
        /// Construct the Property
        /// </summary>
        public Property()
        {
        }

        /// <summary>
        /// Construct the Property by specifying a policy name and a value
        /// </summary>
        /// <param name="name">The name of the policy</param>
        /// <param name="value">The required value of the policy</param>
        /// <param name="valueList">Multiple options of the policy</param>
        public Property(string name, Value value = null, ValueList valueList = null)
        {
            // Value and valueList may both stay null; null members are left out, so new
            // Property("x") serializes as <Property Name="x" />.
            Name = name;
            Value = value;
            ValueList = valueList;
        }

        /// <summary>
        /// XmlAttribute
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            set;
            get;
        }

        /// <summary>
        /// XmlElement
        /// </summary>
        [XmlElement("Value")]
        public Value Value
        {
            set;
            get;
        }

        /// <summary>
        /// XmlElement
        /// </summary>
        [XmlElement("ValueList")]
        public ValueList ValueList
        {
            set;
            get;
        }
    }

    /// <summary>
    /// Plugin configuration map serialization class
    /// </summary>
    [Serializable]
    public class ConfigMap
    {
        /// <summary>
        /// XmlAttribute
        /// </summary>
        [XmlAttribute("appVersion")]
        public string AppVersion
        {
            set;
            get;
        }

        /// <summary>
        /// XmlText
        /// </summary>
        [XmlText]
        public string Text
        {
            // Element content, written alongside the appVersion attribute.
            set;
            get;
        }
    }
}
