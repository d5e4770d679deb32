namespace RalveZa.Plugin.Telemetry.Model
{
    /// <summary>
    /// The machine-learning models named in AppPerf-LearningState telemetry: CPU learning, or CPU and memory learning.
    /// </summary>
    internal enum CpcpId
    {
        Dpo6_Cpu,
        Dpo6_Cpu_Memory,
    }
}
