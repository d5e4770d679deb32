namespace RalveZa.Plugin.AppPerformance.DynamicLearning
{
    using System.Collections.Generic;

    /// <summary>
    /// DynamicLearningTask
    /// </summary>
    public class DynamicLearningTask
    {
        /// <summary>
        /// DynamicLearningTask
        /// </summary>
        public DynamicLearningTask()
        {
            // Starts empty so arguments can be added at once; the public setter can still replace
            // it, even with null.
            this.Arguments = new Dictionary<DynamicLearningArgumentType, string>();
        }

        /// <summary>
        /// Gets TaskType
        /// </summary>
        public DynamicLearningTaskType TaskType { get; set; }

        /// <summary>
        /// Gets Arguments
        /// </summary>
        public Dictionary<DynamicLearningArgumentType, string> Arguments { get; set; }
    }
}
