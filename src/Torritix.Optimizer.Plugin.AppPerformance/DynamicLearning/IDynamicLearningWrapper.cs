using RalveZa.Contract.AppPerformance;

namespace RalveZa.Plugin.AppPerformance.DynamicLearning
{
    /// <summary>
    /// Represents the DLL wrapper for the dynamic learning feature.
    /// This interface contains the functions available in the dynamic learning DLL including the function parameters.
    /// </summary>
    public interface IDynamicLearningWrapper
    {
        /// <summary>
        /// Initialize dynamic learning module.
        /// Actions that could effect the performance of the machine should be delayed as much as possible after this call.  Since this is called at startup, Dynamic learning may not be completely done initializing
        /// </summary>
        /// <param name="learningStatusChangedHandler">Callback for when the learning status changes</param>
        /// <param name="learningCompletedCallback">Callback for when a learning is completed</param>
        /// <returns>successful/unsuccessful status</returns>
        bool Init(LearningStatusChangedCallback learningStatusChangedHandler, LearningCompletedCallback learningCompletedCallback);

        /// <summary>
        /// Destroy dynamic learning module.
        /// </summary>
        /// <returns>successful/unsuccessful status</returns>
        bool Destroy();

        /// <summary>
        /// Starts learning (or relearning) at the specified priority
        /// </summary>
        /// <param name="profileName">Profile to learn</param>
        /// <param name="processName">Executable name to learn</param>
        /// <param name="priority">Priority of the learning</param>
        /// <returns>Success/fail value</returns>
        int StartLearning(string profileName, string processName, int priority);

        /// <summary>
        /// Pause the learning for the profile specified
        /// </summary>
        /// <param name="profileName">Profile to pause</param>
        /// <returns>Success/fail value</returns>
        int PauseLearning(string profileName);

        /// <summary>
        /// Resumes the learning for the specified profile
        /// </summary>
        /// <param name="profileName">Profile to resume</param>
        /// <returns>Success/fail value</returns>
        int ResumeLearning(string profileName);

        /// <summary>
        /// Cancel Learning and remove it from the Dynamic Learning Learning queue.
        /// Note: The learning data is deleted, the tuning changes are NOT reversed.
        /// </summary>
        /// <param name="profileName">Profile to cancel</param>
        /// <returns>True/false status</returns>
        int CancelAndDeleteLearning(string profileName);

        /// <summary>
        /// Pauses all learning in the DL queue
        /// </summary>
        /// <returns>Success/fail value</returns>
        int PauseAllLearning();

        /// <summary>
        /// Resumes all paused or queued learning
        /// </summary>
        /// <returns>Success/fail value</returns>
        int ResumeAllLearning();

        /// <summary>
        /// Cancels and deletes all learning in the queue
        /// </summary>
        /// <returns>Success/fail value</returns>
        int CancelAllLearning();

        /// <summary>
        /// Gets the current state of a specific learning
        /// </summary>
        /// <param name="profileName">Profile to get data for</param>
        /// <param name="processName">Process name </param>
        /// <param name="status">Status of the learning</param>
        /// <param name="percentLearned">Percentage of the learning done</param>
        /// <param name="priority">Priority of the learning</param>
        /// <returns>Success/fail value</returns>
        int GetLearningData(string profileName, out string processName, out LearningAppStatus status, out double percentLearned, out int priority);

        /// <summary>
        /// Lists all processes in the DL queue
        /// </summary>
        /// <param name="maxAppLimit">How many apps are being requested, should apps in profileArray match size</param>
        /// <param name="profileNames">name of the applications being learned in the order of the queue</param>
        /// <returns>Success/fail value</returns>
        int ListAllProcessesBeingLearned(int maxAppLimit, out string[] profileNames);

        /// <summary>
        /// Sets the priority of preexisting profiles
        /// </summary>
        /// <param name="profileNames">Profile to set the priority of</param>
        /// <param name="priorities">Priority to set each profile to</param>
        /// <returns>True/false status</returns>
        int SetAppPriority(string[] profileNames, int[] priorities);

        /// <summary>
        /// This should be called if StopAllLearning() was called to continue the learning queue.  
        /// This is a noop if it is not stopped or there are no learnings
        /// This would be similar to calling ResumeAll only it would imply something was stopping the learning by ParkingLearning. 
        /// It can be ignored as it is never needed unless you want to explicitly resume after a specific ParkLearning call
        /// </summary>
        void ContinueAllLearning();

        /// <summary>
        /// This shouldnt be an explicit call in the service, its meant for an internal use. 
        /// It should exist if we have another module we want to mutex the learning thread with.
        /// For example, the profile parser and apply all and a learning start call will need to be mutexed because it is shared resource that will get hosed with concurrent access.
        /// </summary>
        void StopAllLearning();
    }
}
