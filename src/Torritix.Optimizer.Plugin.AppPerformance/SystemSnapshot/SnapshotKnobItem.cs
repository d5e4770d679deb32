namespace RalveZa.Plugin.AppPerformance.SystemSnapshot
{
    // Knob definition in system snapshot
    public class SnapshotKnobItem
    {
        /// <summary>
        /// Both values are plain strings with no validation, and either may be null.
        /// </summary>
        public string KnobName { get; set; }
        public string KnobValue { get; set; }
    }
}
