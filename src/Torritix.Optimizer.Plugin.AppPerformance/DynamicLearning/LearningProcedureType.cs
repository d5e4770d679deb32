using System;

namespace RalveZa.Plugin.AppPerformance.DynamicLearning
{
    /// <summary>
    /// Kinds of learning that can be performed
    /// </summary>
    [Flags]
    internal enum LearningProcedureType
    {
        /// <summary>
        /// CPU learning
        /// </summary>
        CpuLearning = 1,

        /// <summary>
        /// Storage learning
        /// </summary>
        StorageLearning = 2
    }
}
