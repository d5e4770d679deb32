using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace RalveZa.Contract.Settings
{
    /// <summary>
    /// The successful change result
    /// </summary>
    [Serializable]
    [DataContractAttribute(Name = "SuccessChangeResult")]
    [TypeConverter(typeof(ObjectToStringConverter<SuccessChangeResult, PropertyBuilder<SuccessChangeResult>>))]
    public class SuccessChangeResult : SuccessResult
    {
        /// <summary>
        /// Creates a SuccessChangeResult
        /// </summary>
        /// <param name="state">The done state of the change</param>
        public SuccessChangeResult(ValueSetState state)
        {
            this.State = state;
        }

        /// <summary>
        /// The state of the value as processed by the service
        /// <para>If the state is <see cref="ValueSetState.Invalid"/>, it means that the change operation failed and the current value was not modified</para>
        /// <para>Other state values result in a success operation</para>
        /// </summary>
        [DataMemberAttribute(Name = "State")]
        public ValueSetState State { get; protected set; }
    }

    /// <summary>
    /// The cancel change result
    /// </summary>
    [Serializable]
    [DataContractAttribute(Name = "CancelChangeResult")]
    [TypeConverter(typeof(ObjectToStringConverter<CancelChangeResult, PropertyBuilder<CancelChangeResult>>))]
    public class CancelChangeResult : Result
    {
        /// <summary>
        /// Creates a CancelChangeResult
        /// </summary>
        public CancelChangeResult() {}
    }

    /// <summary>
    /// The read-only change result
    /// </summary>
    [Serializable]
    [DataContractAttribute(Name = "ReadOnlyChangeResult")]
    [TypeConverter(typeof(ObjectToStringConverter<ReadOnlyChangeResult, PropertyBuilder<ReadOnlyChangeResult>>))]
    public class ReadOnlyChangeResult : Result
    {
        /// <summary>
        /// Creates a ReadOnlyChangeResult
        /// </summary>
        public ReadOnlyChangeResult() {}
    }

    /// <summary>
    /// Utility class to help creation of <see cref="Result"/>
    /// </summary>
    public static partial class SettingsChangeResult
    {
        /// <summary>
        /// Creates a <see cref="SuccessChangeResult"/> with <see cref="ValueSetState.Applied"/> state
        /// </summary>
        /// <returns>A <see cref="SuccessChangeResult"/></returns>
        public static SuccessChangeResult Success()
        {
            return new SuccessChangeResult(ValueSetState.Applied);
        }

        /// <summary>
        /// Creates a <see cref="SuccessChangeResult"/> with a specified state
        /// </summary>
        /// <param name="state">A <see cref="ValueSetState"/> to indicate the result state</param>
        /// <returns>A <see cref="SuccessChangeResult"/></returns>
        public static SuccessChangeResult Success(ValueSetState state)
        {
            return new SuccessChangeResult(state);
        }

        /// <summary>
        /// Creates a <see cref="CancelChangeResult"/>
        /// </summary>
        /// <returns>A <see cref="CancelChangeResult"/></returns>
        public static CancelChangeResult Cancel()
        {
            return new CancelChangeResult();
        }

        /// <summary>
        /// Creates a <see cref="FailResult"/>
        /// </summary>
        /// <param name="code">The <see cref="FailCode"/> of the fail result</param>
        /// <param name="reason">A <see cref="string"/> given the reason of the failure</param>
        /// <returns>A <see cref="FailResult"/></returns>
        public static FailResult Fail(FailCode code, DisplayableValue<string> reason)
        {
            return new FailResult(code, reason);
        }

        /// <summary>
        /// Creates a <see cref="FailResult"/>
        /// </summary>
        /// <param name="code">The <see cref="FailCode"/> of the fail result</param>
        /// <returns>A <see cref="FailResult"/></returns>
        public static FailResult Fail(FailCode code)
        {
            return new FailResult(code);
        }

        /// <summary>
        /// Creates a <see cref="ReadOnlyChangeResult"/>
        /// </summary>
        /// <returns>A <see cref="ReadOnlyChangeResult"/></returns>
        public static ReadOnlyChangeResult ReadOnly()
        {
            return new ReadOnlyChangeResult();
        }
    }

    /// <summary>
    /// Set of extension methods regarding result of set operations
    /// </summary>
    public static class SettingsChangeResultEx
    {
        /// <summary>
        /// Check if the result is successful
        /// </summary>
        /// <param name="result">The change result to check</param>
        public static bool IsSucceeded(this Result result)
        {
            return result is SuccessResult;
        }

        /// <summary>
        /// Check if the result is successful
        /// </summary>
        /// <param name="result">The change result to check</param>
        /// <param name="state">The <see cref="ValueSetState"/> of the successful result</param>
        public static bool IsSucceeded(this Result result, out ValueSetState state)
        {
            if (result is SuccessChangeResult changeResult)
            {
                state = changeResult.State;
                return true;
            }

            state = ValueSetState.Undefined;
            return result.IsSucceeded();
        }

        /// <summary>
        /// Check if the result is failed
        /// </summary>
        /// <param name="result">The change result to check</param>
        public static bool IsFailed(this Result result)
        {
            return result is FailResult;
        }

        /// <summary>
        /// Check if the result is failed
        /// </summary>
        /// <param name="result">The change result to check</param>
        /// <param name="reason">The reason specified by the fail result</param>
        public static bool IsFailed(this Result result, out DisplayableValue<string>? reason)
        {
            if (result is FailResult failResult)
            {
                reason = failResult.Reason;
                return true;
            }

            reason = null;
            return false;
        }

        /// <summary>
        /// Check if the result is cancelled
        /// </summary>
        /// <param name="result">The change result to check</param>
        public static bool IsCancelled(this Result result)
        {
            return result is CancelChangeResult;
        }
    }
}
