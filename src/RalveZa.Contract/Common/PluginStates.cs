using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using Torritix.Obviria.FrameworkCore;
namespace RalveZa.Contract.Common
{
    /// <summary>
    /// State that describes the dependency failure.
    /// </summary>
    [Serializable]
    [DataContractAttribute(Name = "DependencyFailurePluginStateInfo")]
    public class DependencyFailurePluginStateInfo : PluginStateInfo
    {
        /// <summary>
        /// Constructor which creates a <see cref="DependencyFailurePluginStateInfo"/> with the given <see cref="PluginState"/>, <see cref="DependencyFailCode"/>, and a reason.
        /// </summary>
        /// <param name="state">Desired state of the plugin.</param>
        /// <param name="failCode"><see cref="DependencyFailCode"/>.</param>
        /// <param name="reason">Reason the dependencies failed.</param>
        private DependencyFailurePluginStateInfo(PluginState state, DependencyFailCode failCode, string reason)
            : base(state, reason)
        {
            this.FailCode = failCode;
        }

        /// <summary>
        /// The dependency failure reason.
        /// </summary>
        [DataMemberAttribute(Name = "FailCode")]
        public DependencyFailCode FailCode { get; protected set; }

        /// <summary>
        /// Gets hash code of current instance.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            // Uses the same two fields as Equals. Reason is left out, so failures that differ only
            // in reason text hash and compare alike.
            return ObjectEx.CombineHashCode(this.State, this.FailCode);
        }

        /// <summary>
        /// Verify if the two instances are equal.
        /// </summary>
        /// <param name="obj">Instance to compare.</param>
        /// <returns>True if the instances have the same state and failure code, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            // Null or any other type, including a plain PluginStateInfo, gives null here and so
            // compares unequal.
            var info = obj as DependencyFailurePluginStateInfo;
            // The cast to object makes the null test a plain reference check instead of going
            // through the overloaded != operator.
            return ((object)info != null) && this.State == info.State && this.FailCode == info.FailCode;
        }

        /// <summary>
        /// Returns a string representation of this <see cref="DependencyFailurePluginStateInfo"/>.
        /// </summary>
        /// <returns>A string with the value <i>State</i> (<see cref="FailCode"/>): <see cref="PluginStateInfo.Reason"/></returns>
        public override string ToString()
        {
            // String.Format writes a null Reason as empty text, leaving a trailing ": ".
            return String.Format("{0} ({1}): {2}", this.State, this.FailCode, this.Reason);
        }

        /// <summary>
        /// Factory method to create a <see cref="PluginStateInfo"/> with a hard dependency failure.
        /// </summary>
        public static PluginStateInfo HardDependencyFailure(DependencyFailCode failCode, string reason)
        {
            // The constructor is private, so these four factories are the only way code creates
            // one, and State is always HardDependencyFailure or SoftDependencyFailure.
            return new DependencyFailurePluginStateInfo(PluginState.HardDependencyFailure, failCode, reason);
        }

        /// <summary>
        /// Factory method to create a <see cref="PluginStateInfo"/> with a hard dependency failure.
        /// </summary>
        public static PluginStateInfo HardDependencyFailure(DependencyFailCode failCode)
        {
            // The reason text is the description EnumEx gives for the fail code.
            return new DependencyFailurePluginStateInfo(PluginState.HardDependencyFailure, failCode, EnumEx<DependencyFailCode>.GetDescription(failCode));
        }

        /// <summary>
        /// Factory method to create a <see cref="PluginStateInfo"/> with a soft dependency failure.
        /// </summary>
        public static PluginStateInfo SoftDependencyFailure(DependencyFailCode failCode, string reason)
        {
            return new DependencyFailurePluginStateInfo(PluginState.SoftDependencyFailure, failCode, reason);
        }

        /// <summary>
        /// Factory method to create a <see cref="PluginStateInfo"/> with a soft dependency failure.
        /// </summary>
        public static PluginStateInfo SoftDependencyFailure(DependencyFailCode failCode)
        {
            return new DependencyFailurePluginStateInfo(PluginState.SoftDependencyFailure, failCode, EnumEx<DependencyFailCode>.GetDescription(failCode));
        }

        /// <summary>
        /// Equality operator.
        /// </summary>
        public static bool operator ==(DependencyFailurePluginStateInfo left, DependencyFailurePluginStateInfo right)
        {
            // Object.Equals returns true when both are null and false when only one is; otherwise
            // it calls left.Equals(right).
            return Object.Equals(left, right);
        }

        /// <summary>
        /// Inequality operator.
        /// </summary>
        public static bool operator !=(DependencyFailurePluginStateInfo left, DependencyFailurePluginStateInfo right)
        {
            return !Object.Equals(left, right);
        }
    }
}
