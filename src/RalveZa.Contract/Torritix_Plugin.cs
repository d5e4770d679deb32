/*
 * Declares the IContract interface that plugin contracts extend, and the FailCode enum of numbered
 * failure reasons. The Message constructor accepts as its source only an interface that extends
 * IContract, so each message names the contract it relates to. Every FailCode member carries a
 * Description that can be read through reflection and an EnumMember value, so the data contract
 * serializer writes each member's name text.
 */
using System;
using RalveZa.Contract.Toast;
using RalveZa.Contract.Common;

namespace RalveZa.Contract
{
	/// <summary>
	/// Any interface a Message names as its Source must extend this one, because the Message
	/// constructor throws ArgumentException otherwise.
	/// </summary>
	public interface IContract
	{
		void OnUserAction(ActionInfo actionInfo);

		/// <summary>
		/// PluginStateInfo equality looks only at State, so callers comparing the result against
		/// the shared instances ignore the Reason text.
		/// </summary>
		PluginStateInfo GetPluginState();
	}

	/// <summary>
	/// Each EnumMember value is the member's own name, so the data contract serializer sends the
	/// name text, not the number. Renaming a member changes what is sent, while the explicit
	/// numbers keep integer casts stable.
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.DataContract(Name = nameof(FailCode))]
	public enum FailCode
	{
		/// <summary>
		/// Every value is explicit, and 0 to 73 are each used exactly once, with None (0) declared
		/// near the end. Moving a member does not change its number.
		/// </summary>
		[System.ComponentModel.Description("The error is generated for testing purposes and does not have exact meaning")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(TestError))]
		TestError = 1,
		/// <summary>
		/// ValueOutOfRange and ValueCannotBeNull (2, 3) are argument failures that are not tied to
		/// any one plugin.
		/// </summary>
		[System.ComponentModel.Description("Value is out of range")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ValueOutOfRange))]
		ValueOutOfRange = 2,
		[System.ComponentModel.Description("Value cannot be null")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ValueCannotBeNull))]
		ValueCannotBeNull = 3,
		[System.ComponentModel.Description("Unable to find document root for storing proxy settings metadata and to update the document")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProxyMetadataStorageRootNotFound))]
		ProxyMetadataStorageRootNotFound = 4,
		/// <summary>
		/// Codes 5 to 7 report a setting that cannot be used because something it depends on is
		/// disabled or absent.
		/// </summary>
		[System.ComponentModel.Description("The setting name may be invalid or not present at this time because the parent feature has been disabled")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(MissingSettingsName))]
		MissingSettingsName = 5,
		[System.ComponentModel.Description("Cannot turn on this feature when BetaFeatures is disabled")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BetaFeaturesDisabled))]
		BetaFeaturesDisabled = 6,
		[System.ComponentModel.Description("Cannot cahgne the status when DisplayableElement is disabled")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(DisplayableElementDisabled))]
		DisplayableElementDisabled = 7,
		/// <summary> The following error codes are defined here because more than one plugin use them.
		/// Only keep the error code shared by more than one plugin here to prevent leaking
		/// other plugin secrets </summary>
		[System.ComponentModel.Description("ProximitySensor - Attempting to change the setting failed.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorOperationFailed))]
		ProximitySensorOperationFailed = 8,
		/// <summary>
		/// EnableError (9) and DisableError (10) split a toggle failure by direction, while code 8
		/// covers a change attempt in general.
		/// </summary>
		[System.ComponentModel.Description("ProximitySensor - Failed to enable setting.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorEnableError))]
		ProximitySensorEnableError = 9,
		[System.ComponentModel.Description("ProximitySensor - Failed to disable setting.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorDisableError))]
		ProximitySensorDisableError = 10,
		/// <summary>
		/// GetOptionsError (11) and SetOptionsError (12) both describe a WCF call that returned
		/// null, while SetOptionsException (13) covers a set that threw.
		/// </summary>
		[System.ComponentModel.Description("ProximitySensor - WCF call for Get operation returned null object.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorGetOptionsError))]
		ProximitySensorGetOptionsError = 11,
		[System.ComponentModel.Description("ProximitySensor - WCF call for Set operation returned null object.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorSetOptionsError))]
		ProximitySensorSetOptionsError = 12,
		[System.ComponentModel.Description("ProximitySensor - Proximity Sensor State was not changed due to an exception.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorSetOptionsException))]
		ProximitySensorSetOptionsException = 13,
		/// <summary>
		/// Codes 14 and 15 describe requests that changed nothing, because the state already
		/// matched or a condition on another value did not hold.
		/// </summary>
		[System.ComponentModel.Description("ProximitySensor - Proximity Sensor State was not changed as it already matches configure value.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorStateNotChanged))]
		ProximitySensorStateNotChanged = 14,
		[System.ComponentModel.Description("ProximitySensor - Proximity Sensor Snooze Timer not changed as it is already set and/or Walk Away Lock value is false.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorSnoozeTimerNotChanged))]
		ProximitySensorSnoozeTimerNotChanged = 15,
		/// <summary>
		/// Code 16 applies to every proximity setting at once: none can change while the feature is
		/// off.
		/// </summary>
		[System.ComponentModel.Description("ProximitySensor - As Proximity Sensor feature is disabled, none of the setting values could be changed.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorStateFalseNotification))]
		ProximitySensorStateFalseNotification = 16,
		/// <summary>
		/// Codes 17 and 18 tie camera-based detection to the CameraVisionSensing setting in the
		/// BIOSAttributes plugin, first when that setting is absent, then when setting it fails.
		/// </summary>
		[System.ComponentModel.Description("ProximitySensor - Proximity Sensor CameraBasedDetection not changed as CameraVisionSensing setting in BIOSAttributes plugin is not available.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorCameraVisionSensingUnavailable))]
		ProximitySensorCameraVisionSensingUnavailable = 17,
		[System.ComponentModel.Description("ProximitySensor - Failed to set CameraVisionSensing setting in BIOSAttributes plugin and so CameraBasedDetection is not set.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorCameraVisionSensingSetError))]
		ProximitySensorCameraVisionSensingSetError = 18,
		/// <summary>
		/// Codes 19 to 22 and 23 to 26 form two parallel runs in the same order (unavailable,
		/// incompatible version, stopped, recovery in progress). Each ICSS code is therefore the
		/// matching IUAS code plus 4; for example, IUAS stopped is 21 and ICSS stopped is 25.
		/// </summary>
		[System.ComponentModel.Description("ProximitySensor - Intel(R) User Awareness Service is unavailable.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorIUASUnavailable))]
		ProximitySensorIUASUnavailable = 19,
		[System.ComponentModel.Description("ProximitySensor - Intel(R) User Awareness Service version is not compatible.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorIUASVersionIncompatible))]
		ProximitySensorIUASVersionIncompatible = 20,
		[System.ComponentModel.Description("ProximitySensor - Intel(R) User Awareness Service is not running.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorIUASStopped))]
		ProximitySensorIUASStopped = 21,
		[System.ComponentModel.Description("ProximitySensor - Intel(R) User Awareness Service recovery is in progress, please wait.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorIUASRecoveryInProgress))]
		ProximitySensorIUASRecoveryInProgress = 22,
		/// <summary>
		/// This starts the ICSS run. Its number, 23, is the IUAS unavailable code 19 plus 4.
		/// </summary>
		[System.ComponentModel.Description("ProximitySensor - Intel Context Sensing Service is unavailable.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorICSSUnavailable))]
		ProximitySensorICSSUnavailable = 23,
		[System.ComponentModel.Description("ProximitySensor - Intel Context Sensing Service version is not compatible.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorICSSVersionIncompatible))]
		ProximitySensorICSSVersionIncompatible = 24,
		[System.ComponentModel.Description("ProximitySensor - Intel Context Sensing Service is not running.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorICSSStopped))]
		ProximitySensorICSSStopped = 25,
		[System.ComponentModel.Description("ProximitySensor - Intel Context Sensing Service recovery is in progress, please wait.")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ProximitySensorICSSRecoveryInProgress))]
		ProximitySensorICSSRecoveryInProgress = 26,
		/// <summary>
		/// Code 27 is the only BiosAttributes code in the enum.
		/// </summary>
		[System.ComponentModel.Description("BiosAttributes - Failed to set the value for BiosAttribute setting")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BiosAttributesOperationFailed))]
		BiosAttributesOperationFailed = 27,
		/// <summary>
		/// Battery codes run from 28 to 35. Codes 29 to 31 each name the current charge mode that
		/// blocks a change, and 54 and 55 later extend that set outside this run.
		/// </summary>
		[System.ComponentModel.Description("Battery - Failed to initialize Battery BIOS interface")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryBiosInterfaceInitializationFailed))]
		BatteryBiosInterfaceInitializationFailed = 28,
		[System.ComponentModel.Description("Battery - Cannot change charge mode from permanent long life mode")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryCannotChangeChargeModeFromPermanentLongLifeMode))]
		BatteryCannotChangeChargeModeFromPermanentLongLifeMode = 29,
		[System.ComponentModel.Description("Battery - Cannot change charge mode from custom mode")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryCannotChangeChargeModeFromCustomMode))]
		BatteryCannotChangeChargeModeFromCustomMode = 30,
		[System.ComponentModel.Description("Battery - Cannot change charge mode from advanced charge mode")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryCannotChangeChargeModeFromAdvancedChargeMode))]
		BatteryCannotChangeChargeModeFromAdvancedChargeMode = 31,
		/// <summary>
		/// Codes 32 and 33 are unexpected failures while reading battery properties or setting the
		/// charge mode, unlike 29 to 31, which name a mode that blocks the change.
		/// </summary>
		[System.ComponentModel.Description("Battery - Failed to get battery properties")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryFailedToGetBatteryProperties))]
		BatteryFailedToGetBatteryProperties = 32,
		[System.ComponentModel.Description("Battery - Failed to set charge mode due to unexpected error")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryFailedToSetChargeMode))]
		BatteryFailedToSetChargeMode = 33,
		/// <summary>
		/// BatteryPluginUnavailable (34) is described as temporary and BatteryPluginNotSupported
		/// (35) as tied to the platform; PowerManager codes 44 and 45 repeat this pair.
		/// </summary>
		[System.ComponentModel.Description("Battery - Battery plugin is unavailable temporarily")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryPluginUnavailable))]
		BatteryPluginUnavailable = 34,
		[System.ComponentModel.Description("Battery - Battery plugin is not supported on current platform")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryPluginNotSupported))]
		BatteryPluginNotSupported = 35,
		/// <summary>
		/// DynamicCharge codes run from 36 to 42. Codes 36 to 38 cover start, get and set failures,
		/// and 40 to 42 cover DNN.exe: its signature, its own error result, and its absence.
		/// </summary>
		[System.ComponentModel.Description("DynamicCharge - Failed to start Dynamic Charge plugin due to unexpected error")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(DynamicChargeFailedToStart))]
			DynamicChargeFailedToStart = 36,
		[System.ComponentModel.Description("DynamicCharge - Failed to get charge mode due to unexpected error")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(DynamicChargeFailedToGetChargeMode))]
		DynamicChargeFailedToGetChargeMode = 37,
		[System.ComponentModel.Description("DynamicCharge - Failed to set charge mode due to unexpected error")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(DynamicChargeFailedToSetChargeMode))]
		DynamicChargeFailedToSetChargeMode = 38,
		[System.ComponentModel.Description("DynamicCharge - Failed to write battery charging information to file")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(DynamicChargeFailedToWriteChargingInformation))]
		DynamicChargeFailedToWriteChargingInformation = 39,
		[System.ComponentModel.Description("DynamicCharge - DNN.exe is not signed by Torritix")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(DynamicChargeDnnExecutableIsNotTorritixSigned))]
		DynamicChargeDnnExecutableIsNotTorritixSigned = 40,
		[System.ComponentModel.Description("DynamicCharge - DNN.exe failed to process charging information and returned error")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(DynamicChargeDnnExecutionError))]
		DynamicChargeDnnExecutionError = 41,
		[System.ComponentModel.Description("DynamicCharge - DNN.exe is not found")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(DynamicChargeDnnExecutableNotFound))]
		DynamicChargeDnnExecutableNotFound = 42,
		/// <summary>
		/// Code 43 is the only BatteryExtender code.
		/// </summary>
		[System.ComponentModel.Description("BatteryExtender - Failed to start BatteryExtender plugin")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryExtenderFailedToStart))]
		BatteryExtenderFailedToStart = 43,
		/// <summary>
		/// PowerManager codes 44 and 45 follow the same split between unavailable and not supported
		/// as Battery codes 34 and 35.
		/// </summary>
		[System.ComponentModel.Description("PowerManager - PowerManager plugin is unavailable temporarily")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(PowerManagerPluginUnavailable))]
		PowerManagerPluginUnavailable = 44,
		[System.ComponentModel.Description("PowerManager - PowerManager plugin is not supported on current platform")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(PowerManagerPluginNotSupported))]
		PowerManagerPluginNotSupported = 45,
		/// <summary>
		/// Code 46 is a refused precondition, since Audio.State false blocks changes. Code 47
		/// covers the Auto Mute setting being unreachable.
		/// </summary>
		[System.ComponentModel.Description("Audio - Cannot change audio setting when Audio.State is false")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(AudioSetOperationFailed))]
		AudioSetOperationFailed = 46,
		[System.ComponentModel.Description("Audio - Auto Mute setting is not accessible")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(AudioAutoMuteNotAccessible))]
		AudioAutoMuteNotAccessible = 47,
		/// <summary>
		/// Code 48 is the only AppPerformance code.
		/// </summary>
		[System.ComponentModel.Description("AppPerformance - Failed to restore system settings")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(AppPerformanceRestoreOperationFailed))]
		AppPerformanceRestoreOperationFailed = 48,
		/// <summary>
		/// Network codes 49 to 51 are preconditions on Network State and OptimizeTraffic. Code 50
		/// refuses enabling while OptimizeTraffic is true, and 51 refuses changes while it is
		/// false. More Network codes follow at 68, 71 and 72.
		/// </summary>
		[System.ComponentModel.Description("Network - Cannot change setting when Network State is false")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(NetworkSetOperationFailed))]
		NetworkSetOperationFailed = 49,
		[System.ComponentModel.Description("Network - Cannot enable setting when Network OptimizeTraffic is true")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(NetworkCannotEnableCBP))]
		NetworkCannotEnableCBP = 50,
		[System.ComponentModel.Description("Network - Cannot change setting when Network OptimizeTraffic is false")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(NetworkCannotChangeTrafficPriority))]
		NetworkCannotChangeTrafficPriority = 51,
		/// <summary>
		/// Codes 52 and 53 are general: a value outside the supported set, and an operation that is
		/// not supported. Both differ from ValueOutOfRange (2).
		/// </summary>
		[System.ComponentModel.Description("Value does not match any of the supported values")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(UnsupportedValue))]
		UnsupportedValue = 52,
		[System.ComponentModel.Description("Operation is not supported")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(NotSupported))]
		NotSupported = 53,
		/// <summary>
		/// Codes 54 and 55 continue the Battery charge-mode refusals of 29 to 31, though their
		/// names lack the Battery prefix, so they cannot be found by searching on the prefix.
		/// </summary>
		[System.ComponentModel.Description("Battery - Cannot change charge mode from express charge mode")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(ExpressChargeMode))]
		ExpressChargeMode = 54,
		[System.ComponentModel.Description("Battery - Cannot change charge mode while it is disabled")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(DisabledLlChargeMode))]
		DisabledLlChargeMode = 55,
		/// <summary>
		/// Battery analysis codes run from 56 to 60. The serialized text is each member name
		/// exactly as spelled, so renaming any of them changes the value on the wire.
		/// </summary>
		[System.ComponentModel.Description("Battery analysis - Synthetic graph is not feasible")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryAnalysisSyntethicGraphNotFeasible))]
		BatteryAnalysisSyntethicGraphNotFeasible = 56,
		[System.ComponentModel.Description("Battery analysis - Telemetry error")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryAnalysisTelemetryError))]
		BatteryAnalysisTelemetryError = 57,
		[System.ComponentModel.Description("Battery analysis - Context error")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryAnalysisContextError))]
		BatteryAnalysisContextError = 58,
		[System.ComponentModel.Description("Battery analysis - Not initialized")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryAnalysisNotInitialized))]
		BatteryAnalysisNotInitialized = 59,
		[System.ComponentModel.Description("Battery analysis - Graph is not feasible")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryAnalysisGraphIsNotFeasible))]
		BatteryAnalysisGraphIsNotFeasible = 60,
		/// <summary>
		/// Codes 61 and 62 carry no plugin prefix and apply to provisioning data and to a disabled
		/// plugin.
		/// </summary>
		[System.ComponentModel.Description("Failed to create provisioning data")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(FailedToCreateProvisioningData))]
		FailedToCreateProvisioningData = 61,
		[System.ComponentModel.Description("Plugin is disabled")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(PluginDisabled))]
		PluginDisabled = 62,
		/// <summary>
		/// InvalidTable (63) and FailedSchemaVersion (64) describe database problems.
		/// </summary>
		[System.ComponentModel.Description("Database table is invalid or missing")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(InvalidTable))]
		InvalidTable = 63,
		[System.ComponentModel.Description("Database schema update failed")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(FailedSchemaVersion))]
		FailedSchemaVersion = 64,
		/// <summary>
		/// Battery conditions 65 to 67 sit apart from the Battery run of 28 to 35.
		/// </summary>
		[System.ComponentModel.Description("Battery is unavailable")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryIsUnavailable))]
		BatteryIsUnavailable = 65,
		[System.ComponentModel.Description("Battery Peukert is not supported")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryPeukertIsNotSupported))]
		BatteryPeukertIsNotSupported = 66,
		[System.ComponentModel.Description("Battery is not compatible")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(BatteryNotCompatible))]
		BatteryNotCompatible = 67,
		/// <summary>
		/// NetworkSSIDInRangeListError (68) resumes the Network codes; 71 and 72 follow after two
		/// general codes.
		/// </summary>
		[System.ComponentModel.Description("Network - The setting cannot be read or changed")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(NetworkSSIDInRangeListError))]
		NetworkSSIDInRangeListError = 68,
		/// <summary>
		/// GeneralFailure (69) and PlatformSpecificFailure (70) carry no plugin prefix and name no
		/// specific cause.
		/// </summary>
		[System.ComponentModel.Description("General failure")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(GeneralFailure))]
		GeneralFailure = 69,
		[System.ComponentModel.Description("Platform specific failure")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(PlatformSpecificFailure))]
		PlatformSpecificFailure = 70,
		/// <summary>
		/// Code 71 rejects the preferred SSID list, and 72 reports a connection that could not be
		/// made.
		/// </summary>
		[System.ComponentModel.Description("Network - Invalid preferred SSID list")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(NetworkSSIDPreferredListError))]
		NetworkSSIDPreferredListError = 71,
		[System.ComponentModel.Description("Network - Cannot connect to the network")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(EstablishingConnectingErr))]
		EstablishingConnectingErr = 72,
		/// <summary>
		/// None is 0, which is the default of any FailCode field, so an unset code reads as no
		/// failure. Enum.GetValues sorts by value and lists it first, even though it is declared
		/// near the end.
		/// </summary>
		[System.ComponentModel.Description("No failure")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(None))]
		None = 0,
		/// <summary>
		/// Last is 73, one above the highest other code (72). Because values are explicit, a new
		/// member needs its own number, and C# accepts a duplicate value without error.
		/// </summary>
		[System.ComponentModel.Description("Network - Bandwidth control is not available")]
		[System.Runtime.Serialization.EnumMember(Value = nameof(Last))]
		Last = 73
	}
}
