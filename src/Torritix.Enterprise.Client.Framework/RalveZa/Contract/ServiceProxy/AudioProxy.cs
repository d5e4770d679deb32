/*
 * Forwards IAudio calls to a wrapped callee through the same sequence used by the analytics proxy.
 * A per-method MethodInfo is looked up once into a static field, and BeforeMethod receives it. The
 * callee is then called with the original arguments. AfterMethod receives BeforeMethod's result in
 * a finally block, so it runs even when the callee throws.
 */
using System;

namespace RalveZa.Contract.ServiceProxy
{
	/// <summary>
	/// Both implements IAudio and derives from Proxy of IAudio, so the base class supplies
	/// CalleeContract and the before and after hooks for each call.
	/// </summary>
	internal sealed class AudioProxy : Proxy<RalveZa.Contract.Audio.IAudio>, RalveZa.Contract.Audio.IAudio
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="AudioProxy" /> class.</summary>
		/// <param name="callerContractType">Caller's contract type.</param>
		/// <param name="calleeContract">Callee's contract instance.</param>
		/// <param name="activateCallee">Callee activation method (optional).</param>
		public AudioProxy(System.Type callerContractType, RalveZa.Contract.Audio.IAudio calleeContract, System.Action<System.Type> activateCallee)
			: base(callerContractType, calleeContract, activateCallee)
		{}

		#endregion // Constructors

		#region Methods

		#region GetAudioSupportedFeaturesList Method Definition

		/// <summary>
		/// Static per-class cache, filled on the first call from any instance; the string array
		/// from the callee is returned as is, including null or empty.
		/// </summary>
		private static System.Reflection.MethodInfo _GetAudioSupportedFeaturesList44751528;

		/// <summary>Proxy RalveZa.Contract.Audio.IAudio.GetAudioSupportedFeaturesList.</summary>
		public string[] GetAudioSupportedFeaturesList()
		{
			// initialize reflection information if necessary
			if (_GetAudioSupportedFeaturesList44751528 == null)
			{ _GetAudioSupportedFeaturesList44751528 = GetMethodInfo(typeof(RalveZa.Contract.Audio.IAudio), "GetAudioSupportedFeaturesList"); }

			object chunk = BeforeMethod(_GetAudioSupportedFeaturesList44751528);
			try
			{
				// proxy call
				return CalleeContract.GetAudioSupportedFeaturesList();
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // GetAudioSupportedFeaturesList Method Definition

		#region IsAudioDriverCurrent Method Definition

		private static System.Reflection.MethodInfo _IsAudioDriverCurrent46119714;

		/// <summary>Proxy RalveZa.Contract.Audio.IAudio.IsAudioDriverCurrent.</summary>
		public bool IsAudioDriverCurrent()
		{
			// initialize reflection information if necessary
			if (_IsAudioDriverCurrent46119714 == null)
			{ _IsAudioDriverCurrent46119714 = GetMethodInfo(typeof(RalveZa.Contract.Audio.IAudio), "IsAudioDriverCurrent"); }

			// BeforeMethod is called before the try, so an exception from it skips both the callee
			// and AfterMethod.
			object chunk = BeforeMethod(_IsAudioDriverCurrent46119714);
			try
			{
				// proxy call
				return CalleeContract.IsAudioDriverCurrent();
			}
			finally { AfterMethod(chunk); }
		}

		#endregion // IsAudioDriverCurrent Method Definition

		#endregion // Methods

		#region IContract Members

		#region OnUserAction Method Definition

		/// <summary>
		/// Shares its name with the field in AnalyticsProxy, but as a static member of a different
		/// class it is a separate cache, looked up against IAudio rather than IAnalytics.
		/// </summary>
		private static System.Reflection.MethodInfo _OnUserAction19891301;

		/// <summary>Proxy RalveZa.Contract.Audio.IAudio.OnUserAction.</summary>
		public void OnUserAction(RalveZa.Contract.Toast.ActionInfo actionInfo)
		{
			// initialize reflection information if necessary
			if (_OnUserAction19891301 == null)
			{ _OnUserAction19891301 = GetMethodInfo(typeof(RalveZa.Contract.Audio.IAudio), "OnUserAction", typeof(RalveZa.Contract.Toast.ActionInfo)); }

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

		private static System.Reflection.MethodInfo _GetPluginState64478870;

		/// <summary>Proxy RalveZa.Contract.Audio.IAudio.GetPluginState.</summary>
		public RalveZa.Contract.Common.PluginStateInfo GetPluginState()
		{
			// initialize reflection information if necessary
			if (_GetPluginState64478870 == null)
			{ _GetPluginState64478870 = GetMethodInfo(typeof(RalveZa.Contract.Audio.IAudio), "GetPluginState"); }

			// As elsewhere, the PluginStateInfo result is evaluated, AfterMethod runs, and only
			// then does the value reach the caller.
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
