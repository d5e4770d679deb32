namespace RalveZa.Plugin.AppPerformance.DynamicLearning
{
    /// <summary>
    /// Represents the task strategy for the dynamic learning task that is used to do learning tasks
    /// </summary>
    public interface IDynamicLearningTaskStrategy
    {
        /// <summary>
        /// Implements the learning operations that are performed by the strategy.
        /// </summary>
        /// <param name="t">Task</param>
        /// <param name="dynamicLearningWrapper">Dynamic learning module</param>
        /// <returns>Learning task result code</returns>
        int DoLearningTask(DynamicLearningTask t, IDynamicLearningWrapper dynamicLearningWrapper);
    }
}
