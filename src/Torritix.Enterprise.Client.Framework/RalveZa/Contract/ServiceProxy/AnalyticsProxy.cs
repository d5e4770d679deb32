/*
 * Forwards every IAnalytics call made through this object to a wrapped callee instance, and
 * brackets each call with hooks from the Proxy base class. Each method looks up its own reflection
 * MethodInfo once and caches it in a static field. It passes that MethodInfo to BeforeMethod, then
 * calls the same-named member on CalleeContract with the arguments unchanged. Finally it hands the
 * object BeforeMethod returned to AfterMethod in a finally block. The cached MethodInfo fields are
 * shared by all instances of the class, while CalleeContract belongs to each instance. No method
 * here inspects or alters arguments or results; the proxy adds only the before and after hooks
 * around the call.
 */
using System;
using System.Collections.Generic;

namespace RalveZa.Contract.ServiceProxy
{
	/// <summary>
	/// Implements IAnalytics itself and also derives from Proxy of IAnalytics, so callers can hold
	/// it wherever an IAnalytics is expected. The base class supplies CalleeContract,
	/// GetMethodInfo, BeforeMethod and AfterMethod. Being sealed and internal, it can only be
	/// created inside this assembly.
	/// </summary>
	internal sealed class AnalyticsProxy : Proxy<RalveZa.Contract.Analytics.IAnalytics>, RalveZa.Contract.Analytics.IAnalytics
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="AnalyticsProxy" /> class.</summary>
		/// <param name="callerContractType">Caller's contract type.</param>
		/// <param name="calleeContract">Callee's contract instance.</param>
		/// <param name="activateCallee">Callee activation method (optional).</param>
		public AnalyticsProxy(System.Type callerContractType, RalveZa.Contract.Analytics.IAnalytics calleeContract, System.Action<System.Type> activateCallee)
			: base(callerContractType, calleeContract, activateCallee)
		{}

		#endregion // Constructors

		#region Methods

		#region GetDdvStatus Method Definition

		/// <summary>
		/// Static cache for the reflected GetDdvStatus method; it starts null, is filled on the
		/// first call from any instance, and is reused for every later call. The null check before
		/// the assignment is not locked, so concurrent first calls may each run the lookup before
		/// one of the stored values remains.
		/// </summary>
		private static System.Reflection.MethodInfo _GetDdvStatus21810156;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.GetDdvStatus.</summary>
		public RalveZa.Contract.Analytics.DdvStatus GetDdvStatus()
		{
			// initialize reflection information if necessary
			if (_GetDdvStatus21810156 == null)
			{ _GetDdvStatus21810156 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "GetDdvStatus"); }

			// BeforeMethod runs outside the try, so if it throws, neither the callee nor
			// AfterMethod is reached; once it returns, the object it gives back is the only thing
			// passed on to AfterMethod.
			object chunk = BeforeMethod(_GetDdvStatus21810156);
			// Because the return sits inside a try with a finally, the callee's result is
			// evaluated first, then AfterMethod runs, and only afterwards does the caller receive
			// the value. If the callee throws, AfterMethod still runs and the exception continues
			// on to the caller.
			try
			{
				// proxy call
				return CalleeContract.GetDdvStatus();
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // GetDdvStatus Method Definition

		#region StartWorkloadAnalysis Method Definition

		/// <summary>
		/// Cache for StartWorkloadAnalysis; its lookup passes typeof(uint) so the type list mirrors
		/// the single duration parameter.
		/// </summary>
		private static System.Reflection.MethodInfo _StartWorkloadAnalysis6393752;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.StartWorkloadAnalysis.</summary>
		public void StartWorkloadAnalysis(uint duration)
		{
			// initialize reflection information if necessary
			if (_StartWorkloadAnalysis6393752 == null)
			{ _StartWorkloadAnalysis6393752 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "StartWorkloadAnalysis", typeof(uint)); }

			// The duration value is forwarded to the callee exactly as given, with no range check
			// here, so zero or any other uint reaches the callee unchanged.
			object chunk = BeforeMethod(_StartWorkloadAnalysis6393752);
			try
			{
				// proxy call
				CalleeContract.StartWorkloadAnalysis(duration);
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // StartWorkloadAnalysis Method Definition

		#region StopWorkloadAnalysis Method Definition

		/// <summary>
		/// Cache for StopWorkloadAnalysis, looked up by name alone, matching its empty parameter
		/// list.
		/// </summary>
		private static System.Reflection.MethodInfo _StopWorkloadAnalysis19817702;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.StopWorkloadAnalysis.</summary>
		public void StopWorkloadAnalysis()
		{
			// initialize reflection information if necessary
			if (_StopWorkloadAnalysis19817702 == null)
			{ _StopWorkloadAnalysis19817702 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "StopWorkloadAnalysis"); }

			object chunk = BeforeMethod(_StopWorkloadAnalysis19817702);
			try
			{
				// proxy call
				CalleeContract.StopWorkloadAnalysis();
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // StopWorkloadAnalysis Method Definition

		#region IsWorkloadAnalysisRunning Method Definition

		/// <summary>
		/// Cache for IsWorkloadAnalysisRunning; the bool result comes straight from the callee, so
		/// the proxy keeps no running state of its own.
		/// </summary>
		private static System.Reflection.MethodInfo _IsWorkloadAnalysisRunning62838551;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.IsWorkloadAnalysisRunning.</summary>
		public bool IsWorkloadAnalysisRunning()
		{
			// initialize reflection information if necessary
			if (_IsWorkloadAnalysisRunning62838551 == null)
			{ _IsWorkloadAnalysisRunning62838551 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "IsWorkloadAnalysisRunning"); }

			object chunk = BeforeMethod(_IsWorkloadAnalysisRunning62838551);
			try
			{
				// proxy call
				return CalleeContract.IsWorkloadAnalysisRunning();
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // IsWorkloadAnalysisRunning Method Definition

		#region StartSystemAnalysis Method Definition

		/// <summary>
		/// Cache for StartSystemAnalysis, whose lookup lists typeof(uint) twice, in the order of
		/// frequency and reportCount.
		/// </summary>
		private static System.Reflection.MethodInfo _StartSystemAnalysis35338601;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.StartSystemAnalysis.</summary>
		public void StartSystemAnalysis(uint frequency, uint reportCount)
		{
			// initialize reflection information if necessary
			if (_StartSystemAnalysis35338601 == null)
			{ _StartSystemAnalysis35338601 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "StartSystemAnalysis", typeof(uint), typeof(uint)); }

			// Both arguments go to the callee in the order received. Since they share a type, a
			// swapped call would still compile, so their order has to be kept by hand.
			object chunk = BeforeMethod(_StartSystemAnalysis35338601);
			try
			{
				// proxy call
				CalleeContract.StartSystemAnalysis(frequency, reportCount);
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // StartSystemAnalysis Method Definition

		#region StopSystemAnalysis Method Definition

		private static System.Reflection.MethodInfo _StopSystemAnalysis52274973;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.StopSystemAnalysis.</summary>
		public void StopSystemAnalysis()
		{
			// initialize reflection information if necessary
			if (_StopSystemAnalysis52274973 == null)
			{ _StopSystemAnalysis52274973 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "StopSystemAnalysis"); }

			object chunk = BeforeMethod(_StopSystemAnalysis52274973);
			try
			{
				// proxy call
				CalleeContract.StopSystemAnalysis();
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // StopSystemAnalysis Method Definition

		#region IsSystemAnalysisRunning Method Definition

		private static System.Reflection.MethodInfo _IsSystemAnalysisRunning23528308;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.IsSystemAnalysisRunning.</summary>
		public bool IsSystemAnalysisRunning()
		{
			// initialize reflection information if necessary
			if (_IsSystemAnalysisRunning23528308 == null)
			{ _IsSystemAnalysisRunning23528308 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "IsSystemAnalysisRunning"); }

			object chunk = BeforeMethod(_IsSystemAnalysisRunning23528308);
			try
			{
				// proxy call
				return CalleeContract.IsSystemAnalysisRunning();
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // IsSystemAnalysisRunning Method Definition

		#region GetAllProcessorInformation Method Definition

		/// <summary>
		/// Cache for GetAllProcessorInformation; as with the other getters, the callee's result is
		/// returned to the caller with no change made by the proxy.
		/// </summary>
		private static System.Reflection.MethodInfo _GetAllProcessorInformation41154988;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.GetAllProcessorInformation.</summary>
		public RalveZa.Contract.Analytics.ProcessorInformation GetAllProcessorInformation()
		{
			// initialize reflection information if necessary
			if (_GetAllProcessorInformation41154988 == null)
			{ _GetAllProcessorInformation41154988 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "GetAllProcessorInformation"); }

			object chunk = BeforeMethod(_GetAllProcessorInformation41154988);
			try
			{
				// proxy call
				return CalleeContract.GetAllProcessorInformation();
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // GetAllProcessorInformation Method Definition

		#region GetSystemInformation Method Definition

		private static System.Reflection.MethodInfo _GetSystemInformation30539014;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.GetSystemInformation.</summary>
		public RalveZa.Contract.Analytics.SystemInformation GetSystemInformation()
		{
			// initialize reflection information if necessary
			if (_GetSystemInformation30539014 == null)
			{ _GetSystemInformation30539014 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "GetSystemInformation"); }

			object chunk = BeforeMethod(_GetSystemInformation30539014);
			try
			{
				// proxy call
				return CalleeContract.GetSystemInformation();
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // GetSystemInformation Method Definition

		#region GetWorkloadReport Method Definition

		private static System.Reflection.MethodInfo _GetWorkloadReport7620802;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.GetWorkloadReport.</summary>
		public string GetWorkloadReport()
		{
			// initialize reflection information if necessary
			if (_GetWorkloadReport7620802 == null)
			{ _GetWorkloadReport7620802 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "GetWorkloadReport"); }

			// GetWorkloadReport's string result is passed straight through, so a null or empty
			// string from the callee reaches the caller unchanged.
			object chunk = BeforeMethod(_GetWorkloadReport7620802);
			try
			{
				// proxy call
				return CalleeContract.GetWorkloadReport();
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // GetWorkloadReport Method Definition

		#region GetSystemReports Method Definition

		/// <summary>
		/// Cache for GetSystemReports; the List the callee returns goes straight to the caller, so
		/// a null or empty list from the callee reaches the caller as it is.
		/// </summary>
		private static System.Reflection.MethodInfo _GetSystemReports2678817;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.GetSystemReports.</summary>
		public System.Collections.Generic.List<RalveZa.Contract.Analytics.SystemReport> GetSystemReports()
		{
			// initialize reflection information if necessary
			if (_GetSystemReports2678817 == null)
			{ _GetSystemReports2678817 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "GetSystemReports"); }

			object chunk = BeforeMethod(_GetSystemReports2678817);
			try
			{
				// proxy call
				return CalleeContract.GetSystemReports();
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // GetSystemReports Method Definition

		#region GetWorkloadAnalysisInfo Method Definition

		private static System.Reflection.MethodInfo _GetWorkloadAnalysisInfo53317217;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.GetWorkloadAnalysisInfo.</summary>
		public RalveZa.Contract.Analytics.WorkloadAnalysisInfo GetWorkloadAnalysisInfo()
		{
			// initialize reflection information if necessary
			if (_GetWorkloadAnalysisInfo53317217 == null)
			{ _GetWorkloadAnalysisInfo53317217 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "GetWorkloadAnalysisInfo"); }

			object chunk = BeforeMethod(_GetWorkloadAnalysisInfo53317217);
			try
			{
				// proxy call
				return CalleeContract.GetWorkloadAnalysisInfo();
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // GetWorkloadAnalysisInfo Method Definition

		#region GetSystemAnalysisInfo Method Definition

		/// <summary>
		/// Cache for GetSystemAnalysisInfo, the last of the IAnalytics-specific members; the two
		/// members that follow sit in the IContract region.
		/// </summary>
		private static System.Reflection.MethodInfo _GetSystemAnalysisInfo65332931;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.GetSystemAnalysisInfo.</summary>
		public RalveZa.Contract.Analytics.SystemAnalysisInfo GetSystemAnalysisInfo()
		{
			// initialize reflection information if necessary
			if (_GetSystemAnalysisInfo65332931 == null)
			{ _GetSystemAnalysisInfo65332931 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "GetSystemAnalysisInfo"); }

			object chunk = BeforeMethod(_GetSystemAnalysisInfo65332931);
			try
			{
				// proxy call
				return CalleeContract.GetSystemAnalysisInfo();
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // GetSystemAnalysisInfo Method Definition

		#endregion // Methods

		#region IContract Members

		#region OnUserAction Method Definition

		/// <summary>
		/// Cache for OnUserAction; although the member sits under IContract, the lookup is made
		/// against IAnalytics, with typeof(ActionInfo) matching its single parameter.
		/// </summary>
		private static System.Reflection.MethodInfo _OnUserAction19891301;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.OnUserAction.</summary>
		public void OnUserAction(RalveZa.Contract.Toast.ActionInfo actionInfo)
		{
			// initialize reflection information if necessary
			if (_OnUserAction19891301 == null)
			{ _OnUserAction19891301 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "OnUserAction", typeof(RalveZa.Contract.Toast.ActionInfo)); }

			// actionInfo is forwarded without a null check, so whatever the callee does with a
			// null value is what the caller sees.
			object chunk = BeforeMethod(_OnUserAction19891301);
			try
			{
				// proxy call
				CalleeContract.OnUserAction(actionInfo);
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // OnUserAction Method Definition

		#region GetPluginState Method Definition

		/// <summary>
		/// Cache for GetPluginState, looked up by name on IAnalytics; its PluginStateInfo result is
		/// returned only after AfterMethod runs, as in every other method here.
		/// </summary>
		private static System.Reflection.MethodInfo _GetPluginState64478870;

		/// <summary>Proxy RalveZa.Contract.Analytics.IAnalytics.GetPluginState.</summary>
		public RalveZa.Contract.Common.PluginStateInfo GetPluginState()
		{
			// initialize reflection information if necessary
			if (_GetPluginState64478870 == null)
			{ _GetPluginState64478870 = GetMethodInfo(typeof(RalveZa.Contract.Analytics.IAnalytics), "GetPluginState"); }

			object chunk = BeforeMethod(_GetPluginState64478870);
			try
			{
				// proxy call
				return CalleeContract.GetPluginState();
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // GetPluginState Method Definition

		#endregion // IContract Members
	}
}
