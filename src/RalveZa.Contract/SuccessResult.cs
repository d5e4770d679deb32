/*
 * Marks a successful operation; it has no properties, so its string conversion yields only the
 * type-name line.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RalveZa.Contract
{
    [TypeConverter(typeof(ObjectToStringConverter<SuccessResult, PropertyBuilder<SuccessResult>>))]
    [DataContract(Name = "SuccessResult")]
    [Serializable]
    public class SuccessResult : Result
    {
        public SuccessResult()
        {
        }
    }
}
