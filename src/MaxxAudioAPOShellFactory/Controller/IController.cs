using System;
using System.Text;

namespace MaxxAudioAPOShellFactory.Controller
{
	/// <summary>
	/// The changed item arrives as an untyped object, and its new value always arrives as a double,
	/// whatever the item's kind.
	/// </summary>
	public delegate void ChangeNotificationCallback(Object parameter, double value);

	/// <summary>
	/// Every operation reports success through its bool return. Results come back through ref or
	/// out arguments or through caller-supplied buffers. The string getters write into a
	/// StringBuilder whose capacity is passed separately, so the two must agree. GetChunk takes
	/// nSize by ref, so the callee may change the caller's size variable. Change notifications come
	/// in two forms: the ValueChangeCallback event below, and the Action callbacks registered with
	/// a userData object. The preset methods address a preset by its output mode and sound mode
	/// pair.
	/// </summary>
	public interface IController
	{
		/// <summary>
		/// This is the event form of change notification. It is separate from the callbacks passed
		/// to the RegisterChangeNotification methods.
		/// </summary>
		event ChangeNotificationCallback ValueChangeCallback;

		/// <summary>
		/// Create connection with Maxx Audio Service.
		/// </summary>
		/// <param name="strConnection">Connection strings (process name)</param>
		/// <param name="strPath">Not used</param>
		/// <returns>If success True, False otherwise.</returns>
		bool Initialize(string strConnection = "", int nFlags = 0, string strPath = "");

		/// <summary>
		/// Close connection with Maxx Audio Service.
		/// </summary>
		/// <returns>If success True, False otherwise.</returns>
		bool Uninitialize();

		/// <summary>
		/// Register for notifications of changes in runtime data.
		/// </summary>
		/// <param name="fnToCall">Call back method (Notification method).</param>
		/// <param name="userData">Additional data used on call.</param>
		/// <returns>True if success, False otherwise</returns>
		bool RegisterChangeNotification(Action<uint, double, IntPtr> fnToCall, object userData);

		/// <summary>
		/// Register for notifications of changes in preset selection.
		/// </summary>
		/// <param name="fnToCall">Callback method.</param>
		/// <param name="userData">Additional data used on call.</param>
		/// <returns>True if success, False otherwise</returns>
		bool Preset_RegisterChangeNotification(Action<int, int, IntPtr> fnToCall, object userData);

		/// <summary>
		/// Query connection state between Maxx Audio Service and Maxx Audio Pro (Maxx Audio System Control).
		/// </summary>
		/// <returns>True if connection is activated.</returns>
		bool IsConnectionActive();

		/// <summary>
		/// Get active output and sound modes.
		/// </summary>
		/// <returns>True if success, False otherwise</returns>
		bool Preset_GetActive(ref int nOutputMode, ref int nSoundMode);

		/// <summary>
		/// Get runtime data value (integer).
		/// </summary>
		/// <returns>True if success, False otherwise</returns>
		bool GetRuntimeData_Value(uint Parameter, ref int Value);

		/// <summary>
		/// Get runtime data value (string).
		/// </summary>
		/// <returns>True if success, False otherwise</returns>
		bool GetRuntimeData_Value(uint Parameter, StringBuilder buffer, uint nBufferSize);

		/// <summary>
		/// Get preset name.
		/// </summary>
		/// <param name="nOutputMode">Output mode and sound mode to identify preset name from (defaults if one of them is -1).</param>
		/// <param name="nSoundMode">Output mode and sound mode to identify preset name from (defaults if one of them is -1).</param>
		/// <param name="nType">1 Description or 0 preset name</param>
		/// <returns>True if success, False otherwise</returns>
		bool Preset_GetName(StringBuilder buffer, uint nBufferSize, int nOutputMode, int nSoundMode, int nType);

		/// <summary>
		/// Get Output mode name by output mode index.
		/// </summary>
		/// <returns>True if success, False otherwise</returns>
		bool Preset_GetOutputName(StringBuilder buffer, uint nBufferSize, uint nOutputMode);

		/// <summary>
		/// Get output mode and sound mode counts.
		/// </summary>
		/// <returns>True if success, False otherwise</returns>
		bool Preset_GetCount(ref uint nOutputModeCount, ref uint nSoundModeCount);

		/// <summary>
		/// Get data value (double type values).
		/// </summary>
		/// <returns>True if success, False otherwise</returns>
		bool GetParameter(uint nParameter, out double pdValue);

		/// <summary>
		/// Set data value (double type values).
		/// </summary>
		/// <returns>True if success, False otherwise</returns>
		bool SetParameter(uint nParameter, double pdValue);

		/// <summary>
		/// Generic API to support extended functionality.
		/// </summary>
		/// <returns>True if success, False otherwise</returns>
		bool VendorSpecific(uint nVendor, uint nCommand, IntPtr pData, uint nDataSize);

		/// <summary>
		/// Set utf-8 string data (options specific to the selected controller type).
		/// </summary>
		/// <returns>True if success, False otherwise</returns>
		bool SetChunk(uint nParameter, IntPtr pBuffer, UInt64 nSize);

		/// <summary>
		/// Get utf-8 string data (options specific to the selected controller type).
		/// </summary>
		/// <returns>True if success, False otherwise</returns>
		bool GetChunk(uint nParameter, IntPtr pBuffer, ref UInt64 nSize);

		/// <summary>
		/// Enable or disable effect types.
		/// </summary>
		/// <returns>True if success, False otherwise</returns>
		bool Preset_SetTypeEx(int nOutputMode, int nSoundMode, uint nTypesEnable, uint nTypesDisable);

		/// <summary>
		/// Get effect types bitmask.
		/// </summary>
		/// <returns>True if success, False otherwise</returns>
		bool Preset_GetType(int nOutputMode, int nSoundMode, ref uint nType);
	}
}
