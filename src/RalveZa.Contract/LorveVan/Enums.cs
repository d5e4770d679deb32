namespace RalveZa.Contract.LorveVan
{
    /// <summary>
    /// Displayable element type
    /// </summary>
    public enum DisplayableElementType
    {
        /// <summary>
        /// Suggestions
        /// </summary>
        Suggestions,

        /// <summary>
        /// Sticky banners
        /// </summary>
        StickyBanners
    };

    /// <summary>
    /// Displayable element status
    /// </summary>
    public enum DisplayableElementStatus
    {
        /// <summary>
        /// displayable element is active
        /// </summary>
        Active,

        /// <summary>
        /// displayable element is inactive
        /// </summary>
        Inactive,

        /// <summary>
        /// displayable element is disabled
        /// </summary>
        Disabled
    };

    /// <summary>
    /// Suggestion ID
    /// </summary>
    public enum SuggestionId
    {
        /// <summary>
        /// app performance selects applications to add. Parameter is the app name to be recommended. 
        /// </summary>
        AppPerformanceSelectApplications,

        /// <summary>
        /// app performance displays a new score after a process monitoring session. Parameter is how big the difference between scores in percentage.
        /// </summary>
        AppPerformanceNewScore,

        /// <summary>
        /// Network selects networks to add. Parameter is the network SSID to be recommended to the user.
        /// </summary>
        NetworkSelectNetworks,

        /// <summary>
        /// Learn audio setting.
        /// </summary>
        AudioLearnAudioSettings,

        /// <summary>
        /// Presence - short lock timer improvement suggestion.
        /// </summary>
        PresenceConfirmRightLockTimer,

        /// <summary>
        /// analytics suggests to start workload report or system report. Parameter is the report name.
        /// </summary>
        AnalyticsReportUtilization,

        /// <summary>
        /// network explores features to start wifi diagnosis or to analyze network traffic priority. Parameter is the feature name.
        /// </summary>
        NetworkExploreFeature,

        /// <summary>
        /// Network connection and speed score notification.
        /// </summary>
        NetworkImprovementScore,

        /// <summary>
        /// AppPerformance recommend the user to add more applications to achieve a higher experience.
        /// </summary>
        AppPerformanceMaximizeExperience,

        /// <summary>
        /// Privacy recommend the user right now he is in a public place. Surpress screen content to hide privacy info. 
        /// </summary>
        PrivacyEnableSafeScreen,

        /// <summary>
        /// Privacy camera and microphone will be disabled when the user is in safe screen. The user need to do move the tooltip. Parameter is the element name.
        /// Featuer only on systems with VL.
        /// </summary>
        PrivacyMicrophoneAndCamera,

        /// <summary>
        /// Presence - lighting conditions not optimal for proximity sensor, recommend user to enable camera sensor
        /// </summary>
        PresenceEnableCameraForAccuracy,
    }

    /// <summary>
    /// Sticky Banner ID
    /// </summary>
    public enum StickyBannerId
    {
        /// <summary>
        /// App performance recommends adding applications.
        /// </summary>
        AppPerformanceApplicationsSelection,

        /// <summary>
        /// Audio driver incompatible.
        /// </summary>
        AudioDriver,

        /// <summary>
        /// App performance recommends this power persona. Parameter is persona id.
        /// </summary>
        PowerPersona,

        /// <summary>
        /// Presence detection - LW goes above 2% by any authored confidence level
        /// </summary>
        PresenceDetectionAccuracy,

        /// <summary>
        /// Presence - Non-CVF hint for WAL configuration
        /// </summary>
        NonCvfWalHint,
    }
}
