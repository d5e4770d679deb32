using RalveZa.Contract.AppPerformance;
using System;
using System.Threading.Tasks;

namespace RalveZa.Plugin.AppPerformance.DynamicLearning
{
    /// <summary>
    /// Control surface for learning applications. Calls are keyed by application name, while the
    /// process name is supplied only when learning starts and is read back through GetLearningData.
    /// The bool results report success; IsApplicationInLearningList returns the matched name
    /// through appName.
    /// </summary>
    public interface IDynamicLearningAgent
    {
        // Initialize dynamic learning
        void Initialize();
        // Start dynamic learning worker
        void StartWorker(Action<Task> exceptionHandler, Action agentInitializedCallback = null);
        // Stop dynamic learning worker
        void StopWorker();
        // Start learning one application, will do learning until the system restarts or stop learning
        bool StartLearning(string name, string processName, int priority);
        // Pause learning for one application
        bool PauseLearning(string name);
        // Resume learning for one paused application
        bool ResumeLearning(string name);
        // Cancel learning, and remove application and learned data from learned list
        bool CancelAndDeleteLearning(string name);
        // Set the priority for learning one application
        bool SetAppPriority(string name, int priority);
        // Get learning data for one application, status, percentLearned, priority
        bool GetLearningData(string name, out string processName,
                out LearningAppStatus status, out double percentLearned, out int priority);
        // List all applications in the learning queue
        bool ListAllProcessesBeingLearned(int maxLimitApp, out string[] names);
        // Is application in learning list
        bool IsApplicationInLearningList(string name, out string appName);
    }
}
