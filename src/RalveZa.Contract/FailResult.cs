/*
 * Describes a failed operation by a code and a displayable reason; the TypeConverter attribute
 * lets it convert to a multi-line string listing its properties.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using Torritix.Obviria.FrameworkCore;

namespace RalveZa.Contract
{
    [TypeConverter(typeof(ObjectToStringConverter<FailResult, PropertyBuilder<FailResult>>))]
    [DataContract(Name = "FailResult")]
    [Serializable]
    public class FailResult : Result
    {
        [DataMember(Name = "Code")]
        public FailCode Code { get; protected set; }

        [DataMember(Name = "Reason")]
        public DisplayableValue<string> Reason { get; protected set; }

        public FailResult(FailCode code, DisplayableValue<string> reason)
        {
            Code = code;
            Reason = reason;
        }

        public FailResult(FailCode code)
        {
            Code = code;
            // Without an explicit reason, the description EnumEx returns for the code serves as
            // both the invariant and the display text.
            Reason = new DisplayableValue<string>(EnumEx<FailCode>.GetDescription(code));
        }
    }
}
