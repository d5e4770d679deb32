/*
 * Test data contract that adds a char, a bool and a DateTime to the three values of SimpleData.
 */
using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Test
{
    [Serializable]
    [DataContract(Name = "ExtendedData")]
    class ExtendedData : SimpleData
    {
        [DataMember(Name = "CharValue")]
        public char CharValue { get; protected set; }

        [DataMember(Name = "BoolValue")]
        public Boolean BoolValue { get; protected set; }

        [DataMember(Name = "DateTimeValue")]
        public DateTime DateTimeValue { get; protected set; }

        /// <summary>
        /// Hands the int, double and string to SimpleData, then sets the other three; protected
        /// setters leave the constructor as the only public way to set them.
        /// </summary>
        public ExtendedData(
            char charValue,
            Boolean boolValue,
            DateTime dateTimeValue,
            int intValue,
            double doubleValue,
            String stringValue)
            : base(intValue, doubleValue, stringValue)
        {
            this.CharValue = charValue;
            this.BoolValue = boolValue;
            this.DateTimeValue = dateTimeValue;
        }
    }
}
