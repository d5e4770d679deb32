using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Common
{
    /// <summary>
    /// Current state of plugin. This enumeration is sent in out of process calls from DO to interact with Plugins hence attributes are needed
    /// </summary>
    [Serializable]
    [DataContract(Name = nameof(PluginState))]
    public enum PluginState
    {
        /// <summary>
        /// Plugin is inactive
        /// </summary>
        [EnumMember]
        Inactive,

        /// <summary>
        /// Plugin is active
        /// </summary>
        [EnumMember]
        Active,

        /// <summary>
        /// Plugin is activating
        /// </summary>
        [EnumMember]
        Activating,

        /// <summary>
        /// Plugin is deactivating
        /// </summary>
        [EnumMember]
        Deactivating,

        /// <summary>
        /// Plugin is busy
        /// </summary>
        [EnumMember]
        Busy,

        /// <summary>
        /// Reset request
        /// </summary>
        [EnumMember]
        ResetRequested,

        /// <summary>
        /// Dependency failure
        /// </summary>
        [EnumMember]
        HardDependencyFailure,

        /// <summary>
        /// Dependency failure
        /// </summary>
        [EnumMember]
        SoftDependencyFailure,

        /// <summary>
        /// Failed on start
        /// </summary>
        [EnumMember]
        FailedOnStart,

        /// <summary>
        /// Failed on stop
        /// </summary>
        [EnumMember]
        FailedOnStop,

        /// <summary>
        /// Failed on activate
        /// </summary>
        [EnumMember]
        FailedOnActivate,

        /// <summary>
        /// Failed on deactivate
        /// </summary>
        [EnumMember]
        FailedOnDeactivate,

        /// <summary>
        /// Blocked
        /// </summary>
        [EnumMember]
        Blocked,

        /// <summary>
        /// Ignored on start
        /// </summary>
        [EnumMember]
        IgnoredOnStart,

        /// <summary>
        /// Ignored on activate
        /// </summary>
        [EnumMember]
        IgnoredOnActivate,

        [EnumMember]
        Ready,

        [EnumMember]
        Failed,

        [EnumMember]
        Releasing,

        [EnumMember]
        Unloading,

        [EnumMember]
        Unknown,

        [EnumMember]
        IgnoredOnPreload,

        [EnumMember]
        IgnoredOnDeactivate,

        [EnumMember]
        Starting,

        [EnumMember]
        Preloading,

        [EnumMember]
        Loading,

        [EnumMember]
        OnDemand,

        [EnumMember]
        Failure,

        [EnumMember]
        OnDemandActive,

        [EnumMember]
        Degraded,
    }

    /// <summary> Dependency fail codes to be used with DependencyException. </summary>
    [Serializable]
    [DataContract(Name = nameof(DependencyFailCode))]
    public enum DependencyFailCode
    {
        /// <summary> Testing error code which is not used in production code. </summary>
        [Description("The error is generated for testing purposes and does not have exact meaning")]
        [EnumMember(Value = "TestError")]
        TestError = 1,

        /// <summary>The plugin has issues initializing BIOS interface.</summary>
        [Description("Battery - Unable to initialize battery BIOS interface.")]
        [EnumMember(Value = "BatteryBiosInterfaceInitializationFailure")]
        BatteryBiosInterfaceInitializationFailure,

        /// <summary>The plugin has issues initializing BIOS interface.</summary>
        [Description("Battery - Unable to find battery. Insert battery to enable Battery plugin.")]
        [EnumMember(Value = "BatteryNotFound")]
        BatteryNotFound,

        /// <summary>Battery is not supported on x3 chassis platforms.</summary>
        [Description("Battery - Not a portable/laptop system. Cannot contain battery.")]
        [EnumMember(Value = "BatteryUnsupportedChassisType")]
        BatteryUnsupportedChassisType,

        /// <summary>Dnn.exe is not found on the system.</summary>
        [Description("DynamicCharge - DNN.exe is not available")]
        [EnumMember(Value = "DynamicChargeDnnUnavailable")]
        DynamicChargeDnnUnavailable,

        /// <summary>Cannot change charge mode from permanent long life mode.</summary>
        [Description("DynamicCharge - Cannot change charge mode from permanent long life mode")]
        [EnumMember(Value = "DynamicChargeCannotChangeChargeModeFromPermanentLongLifeMode")]
        DynamicChargeCannotChangeChargeModeFromPermanentLongLifeMode,

        /// <summary>Cannot change charge mode from custom mode.</summary>
        [Description("DynamicCharge - Cannot change charge mode from custom mode")]
        [EnumMember(Value = "DynamicChargeCannotChangeChargeModeFromCustomMode")]
        DynamicChargeCannotChangeChargeModeFromCustomMode,

        /// <summary>Cannot change charge mode from advanced mode.</summary>
        [Description("DynamicCharge - Cannot change charge mode from advanced mode")]
        [EnumMember(Value = "DynamicChargeCannotChangeChargeModeFromAdvancedMode")]
        DynamicChargeCannotChangeChargeModeFromAdvancedMode,

        /// <summary>Failed to get charge mode.</summary>
        [Description("DynamicCharge - Failed to get charge mode")]
        [EnumMember(Value = "DynamicChargeFailedToGetChargeMode")]
        DynamicChargeFailedToGetChargeMode,

        /// <summary>Failed to set charge mode.</summary>
        [Description("DynamicCharge - Failed to set charge mode")]
        [EnumMember(Value = "DynamicChargeFailedToSetChargeMode")]
        DynamicChargeFailedToSetChargeMode,

        /// <summary>Failed to write battery charging information.</summary>
        [Description("DynamicCharge - Failed to write battery charging information")]
        [EnumMember(Value = "DynamicChargeFailedToWriteChargingInformation")]
        DynamicChargeFailedToWriteChargingInformation,

        /// <summary>
        /// DynamicCharge plugin is temporarily not available.
        /// </summary>
        [Description("DynamicCharge - Plugin is not available temporarily")]
        [EnumMember(Value = "DynamicChargePluginUnavailable")]
        DynamicChargePluginUnavailable,

        /// <summary>
        /// DynamicCharge plugin is not supported on this platform.
        /// </summary>
        [Description("DynamicCharge - Plugin is not supported on current platform")]
        [EnumMember(Value = "DynamicChargePluginNotSupported")]
        DynamicChargePluginNotSupported,

        /// <summary>Sensor is not enabled.</summary>
        [Description("Proximity Sensor - Sensor is unavailable.")]
        [EnumMember(Value = "ProximitySensorUnavailable")]
        ProximitySensorUnavailable,

        /// <summary>Timeout exception while attempting to perform this operation.</summary>
        [Description("Proximity Sensor - Timeout exception occurred while attempting to perform this operation. Please restart DO service.")]
        [EnumMember(Value = "ProximitySensorTimeoutException")]
        ProximitySensorTimeoutException,

        /// <summary> The Intel(R) User Awareness Service is not present or installed. </summary>
        [Description("Proximity Sensor - Intel(R) User Awareness Service is unavailable.")]
        [EnumMember(Value = "ProximitySensorIUASUnavailable")]
        ProximitySensorIUASUnavailable,

        /// <summary> The attempt to stop the Intel(R) User Awareness Service failed for some reason. </summary>
        [Description("Proximity Sensor - Attempting to stop the Intel(R) User Awareness Service failed.")]
        [EnumMember(Value = "ProximitySensorIUASStopFailed")]
        ProximitySensorIUASStopFailed,

        /// <summary> When stopping, attempting to re-enable the Intel(R) User Awareness Service failed for some reason but attempting to stop failed also. </summary>
        [Description("Proximity Sensor - Attempting to enable the Intel(R) User Awareness Service failed.")]
        [EnumMember(Value = "ProximitySensorIUASEnableFailed")]
        ProximitySensorIUASEnableFailed,

        /// <summary> When starting, the attempt to start the Intel(R) User Awareness Service has failed for some reason. </summary>
        [Description("Proximity Sensor - Attempting to start the Intel(R) User Awareness Service failed.")]
        [EnumMember(Value = "ProximitySensorIUASStartFailed")]
        ProximitySensorIUASStartFailed,

        /// <summary> Intel(R) User Awareness Service Not Running. </summary>
        [Description("Proximity Sensor - Intel(R) User Awareness Service is not running.")]
        [EnumMember(Value = "ProximitySensorIUASNotRunning")]
        ProximitySensorIUASNotRunning,

        /// <summary> DTT device driver is not present or installed. </summary>
        [Description("Proximity Sensor - DTT driver is unavailable.")]
        [EnumMember(Value = "ProximitySensorDTTDriverUnavailable")]
        ProximitySensorDTTDriverUnavailable,

        /// <summary> The Intel Context Sensing Service is not present. </summary>
        [Description("Proximity Sensor - Intel Context Sensing Service is unavailable.")]
        [EnumMember(Value = "ProximitySensorICSSUnavailable")]
        ProximitySensorICSSUnavailable,

        /// <summary> The attempt to stop the Intel Context Sensing Service failed for some reason. </summary>
        [Description("Proximity Sensor - Attempting to stop the Intel Context Sensing Service failed.")]
        [EnumMember(Value = "ProximitySensorICSSStopFailed")]
        ProximitySensorICSSStopFailed,

        /// <summary> When stopping, attempting to re-enable the Intel Context Sensing Service failed for some reason but attempting to stop failed also. </summary>
        [Description("Proximity Sensor - Attempting to enable the Intel Context Sensing Service failed.")]
        [EnumMember(Value = "ProximitySensorICSSEnableFailed")]
        ProximitySensorICSSEnableFailed,

        /// <summary> When starting, the attempt to start the Intel Context Sensing Service has failed for some reason. </summary>
        [Description("Proximity Sensor - Attempting to start the Intel Context Sensing Service failed.")]
        [EnumMember(Value = "ProximitySensorICSSStartFailed")]
        ProximitySensorICSSStartFailed,

        /// <summary> Intel Context Sensing Service not Running. </summary>
        [Description("Proximity Sensor - Intel Context Sensing Service is not running.")]
        [EnumMember(Value = "ProximitySensorICSSNotRunning")]
        ProximitySensorICSSNotRunning,

        /// <summary>BIOS attributes not supported on this platform.</summary>
        [Description("BiosAttributes - No BIOS attribute setting is supported on current platform")]
        [EnumMember(Value = "BiosAttributesNotSupported")]
        BiosAttributesNotSupported,

        /// <summary>Discrete graphics not supported on this platform.</summary>
        [Description("DiscreteGraphics - No valid graphic card is on current platform")]
        [EnumMember(Value = "DiscreteGraphicsNotSupported")]
        DiscreteGraphicsNotSupported,

        /// <summary>PowerManager not supported on this platform.</summary>
        [Description("PowerManager - No valid power management setting is on current platform")]
        [EnumMember(Value = "PowerManagerNotSupported")]
        PowerManagerNotSupported,

        /// <summary>Telemetry Platinum client failed to initialize.</summary>
        [Description("Telemetry - Failed to initialize Platinum client")]
        [EnumMember(Value = "TelemetryInitializationFailure")]
        TelemetryInitializationFailure,

        /// <summary>App Performance initialization failure. Process monitoring is not available or score agent is not started.</summary>
        [Description("AppPerformance - Failed to initialize AppPerformance. Cannot monitor processes or cannot start score agent.")]
        [EnumMember(Value = "AppPerformanceInitializationFailure")]
        AppPerformanceInitializationFailure,

        /// <summary>App Performance dynamic learning agent exited accidentally.</summary>
        [Description("AppPerformance - Error occurs while running dynamic learning agent")]
        [EnumMember(Value = "AppPerformanceDynamicLearningError")]
        AppPerformanceDynamicLearningError,

        /// <summary>
        /// BatteryExtender plugin is temporarily not available.
        /// </summary>
        [Description("BatteryExtender - Plugin is not available temporarily")]
        [EnumMember(Value = "BatteryExtenderPluginUnavailable")]
        BatteryExtenderPluginUnavailable,

        /// <summary>
        /// BatteryExtender plugin is not supported on this platform.
        /// </summary>
        [Description("BatteryExtender - Plugin is not supported on current platform")]
        [EnumMember(Value = "BatteryExtenderPluginNotSupported")]
        BatteryExtenderPluginNotSupported,

        /// <summary>
        /// BiosAlert plugin watcher start failed
        /// </summary>
        [Description("BiosAlert - Watcher start failed")]
        [EnumMember(Value = "BiosAlertWatcherStartFailure")]
        BiosAlertWatcherStartFailure,

        /// <summary>
        /// Privacy plugin is not supported on this platform.
        /// </summary>
        [Description("Privacy - Plugin is not supported on current platform")]
        [EnumMember(Value = "PrivacyPluginNotSupported")]
        PrivacyPluginNotSupported,

        /// <summary>
        /// Audio plugin is not supported on this platform
        /// </summary>
        [Description("Audio - Platform is not supported")]
        [EnumMember(Value = "AudioPlatformNotSupported")]
        AudioPlatformNotSupported,

        /// <summary>
        /// Audio plugin could not find the driver
        /// </summary>
        [Description("Audio - Driver was not found")]
        [EnumMember(Value = "AudioDriverNotFound")]
        AudioDriverNotFound,

        /// <summary>
        /// Audio plugin is not able to create RPC connection with the Audio service
        /// </summary>
        [Description("Audio - Failed to create RPC connection with Service")]
        [EnumMember(Value = "AudioRPCFailure")]
        AudioRPCFailure,

        /// <summary>
        /// UpdatePlugin (DCF Update Plugin) : DCF native plugin load failure.
        /// </summary>
        [Description("UpdatePlugin - Error occurs when loading DCF update plugin")]
        [EnumMember(Value = "DCFUpatePluginLoadFailure")]
        DcfUpatePluginLoadFailure,

        /// <summary>
        /// Network : Network Service Driver not running.
        /// </summary>
        [Description("Network - Network Service Driver is not running")]
        [EnumMember(Value = "NetworkServiceDriverNotRunning")]
        NetworkServiceDriverNotRunning,

        /// <summary>
        /// Network : Network Service Driver not found.
        /// </summary>
        [Description("Network - Service Driver was not found")]
        [EnumMember(Value = "NetworkServiceDriverNotFound")]
        NetworkServiceDriverNotFound,

        /// <summary>
        /// Network : Dynamic Bandwidth Service not running.
        /// </summary>
        [Description("Network - Dynamic Bandwidth Manager Service is not running")]
        [EnumMember(Value = "NetworkDynamicBWServiceNotRunning")]
        NetworkDynamicBWServiceNotRunning,

        /// <summary>
        /// Network : Dynamic Bandwidth Service not found.
        /// </summary>
        [Description("Network - Dynamic Bandwidth Manager Service was not found")]
        [EnumMember(Value = "NetworkDynamicBWServiceNotFound")]
        NetworkDynamicBWServiceNotFound,

        /// <summary>
        /// Network : Optimizer Services not running.
        /// </summary>
        [Description("Network - Optimizer Services are not running")]
        [EnumMember(Value = "NetworkOptimizerServicesNotRunning")]
        NetworkOptimizerServicesNotRunning,

        /// <summary>
        /// Network : Optimizer Services not found.
        /// </summary>
        [Description("Network - Optimizer Services were not found")]
        [EnumMember(Value = "NetworkOptimizerServicesNotFound")]
        NetworkOptimizerServicesNotFound,

        /// <summary>
        /// Network : Cannot create External Service.
        /// </summary>
        [Description("Network - Failed to create External Service")]
        [EnumMember(Value = "NetworkCannotCreateExternalService")]
        NetworkCannotCreateExternalService,

        /// <summary>
        /// Network : Cannot validate Service DB.
        /// </summary>
        [Description("Network - Failed to validate Network Service Database")]
        [EnumMember(Value = "NetworkCannotValidateServiceDB")]
        NetworkCannotValidateServiceDB,

        [Description("CPU is not suitable")]
        [EnumMember(Value = "CpuIsNotSuitable")]
        CpuIsNotSuitable,

        [Description("Telemetry error")]
        [EnumMember(Value = "TelemetryError")]
        TelemetryError,

        [Description("Context error")]
        [EnumMember(Value = "ContextError")]
        ContextError,

        [Description("Not initialized")]
        [EnumMember(Value = "NotInitialized")]
        NotInitialized,

        [Description("Failed to create provisioning data")]
        [EnumMember(Value = "FailedToCreateProvisioningData")]
        FailedToCreateProvisioningData,

        [Description("Plugin is disabled")]
        [EnumMember(Value = "PluginDisabled")]
        PluginDisabled,

        [Description("Database schema is invalid")]
        [EnumMember(Value = "BadSchema")]
        BadSchema,
        [Description("Telemetry - Failed to send telemetry data")]
        [EnumMember(Value = "TelemetryFailure")]
        TelemetryFailure,
    }
}
