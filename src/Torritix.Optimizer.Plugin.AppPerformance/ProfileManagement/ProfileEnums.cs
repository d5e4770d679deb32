namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{

    /// <summary>
    /// Possible states of profile execution
    /// </summary>
    public enum ProfileExecutionState
    {
        /// <summary>
        /// No profile submitted
        /// </summary>
        NotExecuting = 0,

        /// <summary>
        /// Profile currently being executed
        /// </summary>
        Executing = 1,

        /// <summary>
        /// Profile execution has error
        /// </summary>
        ExecutionError = 2,

        /// <summary>
        /// Profile execution is completed
        /// </summary>
        ExecutionCompleted = 3,

        /// <summary>
        /// Profile execution is partially completed - DL Learning
        /// </summary>
        ExecutionPartialCompleted = 4,

        /// <summary>
        /// Profile execution is in conflict
        /// </summary>
        ExecutionConflicted = 5
    }

    /// <summary>
    /// Profile  types
    /// </summary>
    public enum ProfileType
    {
        /// <summary>
        /// Fixed queue
        /// </summary>
        Static = 0,

        /// <summary>
        /// Profile that gets data from dynamic learning
        /// </summary>
        Dynamic = 1,

        /// <summary>
        /// Profile based on static xml formats
        /// </summary>
        Snapshot = 2
    }
}
