/*
 * Holds one policy entry of a system snapshot: the template it comes from, its policy type, and
 * its knobs keyed by string.
 */
using RalveZa.Plugin.AppPerformance.ProfileManagement;
using System;
using System.Collections.Generic;

namespace RalveZa.Plugin.AppPerformance.SystemSnapshot
{
    // Policy definition in system snapshot
    public class SnapshotPolicySetting
    {
        public Guid TemplateGuid { get; set; }
        public PolicyType Type { get; set; }
        public Dictionary<string, SnapshotKnobItem> Knobs { get; set; }
    }
}
