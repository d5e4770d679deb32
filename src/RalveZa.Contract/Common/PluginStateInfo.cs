/*
 * Pairs a plugin state code with a reason text, and offers a shared instance for each listed state
 * plus factory methods that hand dependency failures to DependencyFailurePluginStateInfo. Equals,
 * GetHashCode and the == and != operators compare only State, so an info built elsewhere with
 * another reason still matches the shared instance for that state. The setters are protected, so
 * values come from the constructors, from derived types or from the data contract serializer.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

using FC=Torritix.Obviria.FrameworkCore;

namespace RalveZa.Contract.Common
{
	/// <summary> Plugin state information - both the state code and reason explaining the state </summary>
	[Serializable]
	[DataContract(Name = nameof(PluginStateInfo))]
	public class PluginStateInfo
	{
		/// <summary>
		/// Only State takes part in equality and hashing. Reason is descriptive text and is null
		/// when built through the obsolete constructor.
		/// </summary>
		[DataMember(Name = "State")] public PluginState State { get; protected set; }
		[DataMember(Name = "Reason")] public string Reason { get; protected set; }

		/// <summary>
		/// It is protected, so new infos come from the static fields, the factory methods or
		/// derived types.
		/// </summary>
		protected PluginStateInfo(PluginState state, string reason)
		{
			State = state;
			Reason = reason;
		}

		/// <summary> Base plugin state dedicated to be used to derive plugin-specific child objects </summary>
		[Obsolete("This constructor will be removed soon. Please use pre-defined static fields or static methods to create desired PluginStateInfo.")]
		internal PluginStateInfo(PluginState state)
		{
			State = state;
			Reason = null;
		}

		/// <summary>
		/// Hashing State alone keeps this consistent with Equals, so infos that differ only in
		/// Reason land in the same dictionary bucket.
		/// </summary>
		public override int GetHashCode()
		{
			return State.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			var other = obj as PluginStateInfo;
			// Reason and the runtime type are ignored. The != here resolves to the overloaded
			// operator, which calls object.Equals(other, null); that returns false for a non-null
			// other without calling this method again, so the check does not recurse.
			return (other != null) && (State == other.State);
		}

		public override string ToString()
		{
			// Produces, for example, "Busy: The plugin is active, ...". A null Reason formats as
			// empty text, so the string ends after the colon and space.
			return String.Format("{0}: {1}", State, Reason);
		}

		// The static field and methods to unify the creation of PluginStateInfo
		#region StaticFields
		public static PluginStateInfo Inactive = new PluginStateInfo(PluginState.Inactive,
			"The plugin was not yet activated or was deactivated by plugin manager");

		/// <summary>
		/// Since comparison uses State only, code can test a returned info with == against these
		/// fields even when it was created separately.
		/// </summary>
		public static PluginStateInfo Active = new PluginStateInfo(PluginState.Active,
			"The plugin is active, ready to respond to client requests but can be deactivated by plugin manager");

		public static PluginStateInfo Activating = new PluginStateInfo(PluginState.Activating,
			"The plugin is activating and not ready to be used at this moment");

		public static PluginStateInfo Deactivating = new PluginStateInfo(PluginState.Deactivating,
			"The plugin is deactivating and should not be used at this moment");

		public static PluginStateInfo Busy = new PluginStateInfo(PluginState.Busy,
			"The plugin is active, ready to respond to client requests but executing a lengthy operation");

		public static PluginStateInfo ResetRequested = new PluginStateInfo(PluginState.ResetRequested,
			"The plugin requested plugin manager to be deactivated and then immediately activated again");

		public static PluginStateInfo FailedOnStart = new PluginStateInfo(PluginState.FailedOnStart,
			"The plugin was not able to start because of an unhandled error, the starting up was aborted");

		public static PluginStateInfo FailedOnStop = new PluginStateInfo(PluginState.FailedOnStop,
			"The plugin was not able to stop because of an unhandled error, the stopping was aborted");

		public static PluginStateInfo FailedOnActivate = new PluginStateInfo(PluginState.FailedOnActivate,
			"The plugin was not able to activate because of an unhandled error, the activating was aborted");

		public static PluginStateInfo FailedOnDeactivate = new PluginStateInfo(PluginState.FailedOnDeactivate,
			"The plugin was not able to deactivate because of an unhandled error, the deactivating was aborted");

		public static PluginStateInfo Blocked = new PluginStateInfo(PluginState.Blocked,
			"The plugin was started but then blocked in accordance with the system configuration");

		public static PluginStateInfo IgnoredOnStart = new PluginStateInfo(PluginState.IgnoredOnStart,
			"The plugin was not able to start in timely manner, it continues starting up but not ready for being used");

		public static PluginStateInfo IgnoredOnActivate = new PluginStateInfo(PluginState.IgnoredOnActivate,
			"The plugin was not able to activate in timely manner, it continues activating but not ready for being used");
		#endregion

		/// <summary>
		/// These four overloads only forward to DependencyFailurePluginStateInfo, and the variants
		/// without a reason pass none.
		/// </summary>
		public static PluginStateInfo HardDependencyFailure(DependencyFailCode failCode, string reason)
		{
			return DependencyFailurePluginStateInfo.HardDependencyFailure(failCode, reason);
		}

		public static PluginStateInfo HardDependencyFailure(DependencyFailCode failCode)
		{
			return DependencyFailurePluginStateInfo.HardDependencyFailure(failCode);
		}

		public static PluginStateInfo SoftDependencyFailure(DependencyFailCode failCode, string reason)
		{
			return DependencyFailurePluginStateInfo.SoftDependencyFailure(failCode, reason);
		}

		public static PluginStateInfo SoftDependencyFailure(DependencyFailCode failCode)
		{
			return DependencyFailurePluginStateInfo.SoftDependencyFailure(failCode);
		}

		// Operators
		public static bool operator ==(PluginStateInfo left, PluginStateInfo right)
		{
			// Static object.Equals returns true for the same reference or two nulls and false when
			// only one side is null; otherwise it calls the instance Equals. So null == Active is
			// false and does not throw.
			return Equals(left, right);
		}

		public static bool operator !=(PluginStateInfo left, PluginStateInfo right)
		{
			return !Equals(left, right);
		}

	}
}
