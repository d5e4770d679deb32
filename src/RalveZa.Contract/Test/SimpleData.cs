/*
 * Internal test data contract holding an int, a double and a string as data members; setters are
 * protected, so values come from the constructor or from a subclass such as ExtendedData.
 */
using System;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Test
{
    [Serializable]
    [DataContract(Name = "SimpleData")]
    class SimpleData
    {
        [DataMember(Name = "IntValue")]
        public int IntValue { get; protected set; }

        [DataMember(Name = "DoubleValue")]
        public double DoubleValue { get; protected set; }

        [DataMember(Name = "StringValue")]
        public string StringValue { get; protected set; }

        public SimpleData(
            int intValue,
            double doubleValue,
            String stringValue)
        {
            this.IntValue = intValue;
            this.DoubleValue = doubleValue;
            this.StringValue = stringValue;
        }
    }
}
