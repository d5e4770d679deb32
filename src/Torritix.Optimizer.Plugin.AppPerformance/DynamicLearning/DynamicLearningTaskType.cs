namespace RalveZa.Plugin.AppPerformance.DynamicLearning
{
    /// <summary>
    /// Keys into a task's Arguments. Each strategy reads only the keys it needs, and Priority is
    /// held as text that the start strategy parses.
    /// </summary>
    public enum DynamicLearningArgumentType
    {
        // Argument type for Application Name
        ApplicationName = 0,
        // Argument type for Process Name
        ProcessName,
        // Argument type for Priority
        Priority,
    };

    // Task type for learning
    public enum DynamicLearningTaskType
    {
        // Start learning task
        StartLearning = 0,
        // Pause learning task
        PauseLearning,
        // Resume learning task
        ResumeLearning,
        // Cancel and delete learning task. When this task completes, application and learned data will be removed from learned database.
        CancelAndDeleteLearning
    };
}
