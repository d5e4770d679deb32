using RalveZa.Contract.Common;
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
namespace RalveZa.Contract.Fault
{
    /// <summary>
    /// Describes the invalid plugin state detail.
    /// </summary>
    [Serializable]
    [DataContractAttribute(Name = "InvalidPluginStateDetail")]
    public class InvalidPluginStateDetail
    {
        /// <summary>
        /// Constructor which creates a <see cref="InvalidPluginStateDetail"/> with given <see cref="PluginState"/>.
        /// </summary>
        /// <param name="state">The desired plugin state value.</param>
        public InvalidPluginStateDetail(PluginState state)
        {
            // The setter is protected, so after construction only this type or a derived one can
            // change State.
            this.State = state;
        }

        /// <summary>
        /// The desired plugin state value.
        /// </summary>
        [DataMemberAttribute(Name = "State")]
        public PluginState State { get; protected set; }
    }

    /// <summary>
    /// Describes the fault detail when a dependency is invalid.
    /// </summary>
    [Serializable]
    [DataContractAttribute(Name = "DependencyFailurePluginStateDetail")]
    public class DependencyFailurePluginStateDetail : InvalidPluginStateDetail
    {
        /// <summary>
        /// Constructor which creates a <see cref="DependencyFailurePluginStateDetail"/> with given <see cref="PluginState"/> from a <see cref="DependencyFailCode"/>.
        /// </summary>
        /// <param name="state">The desired plugin state value.</param>
        /// <param name="failCode">The dependency failure code.</param>
        public DependencyFailurePluginStateDetail(PluginState state, DependencyFailCode failCode)
            : base(state)
        {
            // State is passed to the base unchanged; nothing checks that it is a
            // dependency-failure state.
            this.FailCode = failCode;
        }

        /// <summary>
        /// The dependency failure code.
        /// </summary>
        [DataMemberAttribute(Name = "FailCode")]
        public DependencyFailCode FailCode { get; protected set; }
    }
}
