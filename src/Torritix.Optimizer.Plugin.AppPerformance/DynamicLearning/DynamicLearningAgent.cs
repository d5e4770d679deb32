/*
 * Moves learning requests for the native library onto one background worker so they run one at a
 * time. Start, pause and resume check their input on the caller's thread against the library's
 * current list and status, then enqueue a DynamicLearningTask. WorkLoop drains the queue in FIFO
 * order and passes each task to a new strategy object, which calls the wrapper. StartWorker must
 * run before requests are accepted, because AddTaskToQueue refuses tasks until WorkLoop has set
 * _IsDynamicLearningInit. SetAppPriority, GetLearningData and the listing methods skip the queue
 * and call the wrapper directly.
 */
using Torritix.Obviria.Logger;
using RalveZa.Contract.AppPerformance;
using RalveZa.Plugin.AppPerformance.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace RalveZa.Plugin.AppPerformance.DynamicLearning
{
    public class DynamicLearningAgent : IDynamicLearningAgent
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(DynamicLearningAgent));
        private static IDynamicLearningWrapper _DynamicLearningWrapper;
        /// <summary>
        /// Cleared by StopWorker, or by WorkLoop when startup fails; WorkLoop re-reads it after
        /// each wakeup to decide whether to exit.
        /// </summary>
        private bool _IsWorkLoopRunning;
        /// <summary>
        /// Serializes start and stop transitions so concurrent calls cannot launch two loops; it
        /// stays held during the up-to-30-second waits.
        /// </summary>
        private readonly object _LockWorkerRunningObj = new object();
        /// <summary>
        /// Shared by callers that enqueue and by the worker that drains; the worker holds it for
        /// the whole drain, including the native calls the strategies make.
        /// </summary>
        private readonly object _LockQueueObj = new object();
        private readonly Queue<DynamicLearningTask> _LearningTaskQueue;
        /// <summary>
        /// Wakes the worker for new tasks or for stop. Being auto-reset, a Set that arrives while
        /// the worker is busy is kept for its next WaitOne. Several Sets collapse into one wakeup,
        /// which is enough because each wakeup drains the whole queue.
        /// </summary>
        private readonly AutoResetEvent _QueueEvent;
        /// <summary>
        /// True from the start of WorkLoop until startup fails or the loop exits; request methods
        /// read it to refuse work when no worker is consuming.
        /// </summary>
        private bool _IsDynamicLearningInit;
        private Action _AgentInitializedCallback;
        /// <summary>
        /// StartWorker and StopWorker block on these until WorkLoop reports that startup or
        /// shutdown is done, for at most _WaitTimeOut each; after a timeout the caller simply
        /// returns.
        /// </summary>
        private readonly AutoResetEvent _OnStartEvent, _OnStopEvent;
        private const int _WaitTimeOut = 30000; // 30 seconds

        [ExcludeFromCodeCoverage]
        public static IDynamicLearningAgent Instance => _Instance.Value;
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode, so concurrent first reads of Instance
        /// create exactly one agent and one DynamicLearningWrapper.
        /// </summary>
        private static readonly Lazy<IDynamicLearningAgent> _Instance = new Lazy<IDynamicLearningAgent>(() => new DynamicLearningAgent());
        
        [ExcludeFromCodeCoverage]
        private DynamicLearningAgent()
            : this(new DynamicLearningWrapper())
        {

        }

        // Used for unit testing
        internal DynamicLearningAgent(IDynamicLearningWrapper dynamicLearningWrapper)
        {
            _IsWorkLoopRunning = false;
            _LearningTaskQueue = new Queue<DynamicLearningTask>();
            // All three events start unsignaled, so the first WaitOne on each blocks until
            // WorkLoop sets it.
            _QueueEvent = new AutoResetEvent(false);
            _OnStartEvent = new AutoResetEvent(false);
            _OnStopEvent = new AutoResetEvent(false);

            _IsDynamicLearningInit = false;

            _DynamicLearningWrapper = dynamicLearningWrapper;
        }

        // Start DynamicLearning WorkLoop
        public void StartWorker(Action<Task> exceptionHandler, Action agentInitializedCallback = null)
        {
            lock (_LockWorkerRunningObj)
            {
                // A second call while the loop is running does nothing, and its handler and
                // callback are ignored.
                if (!_IsWorkLoopRunning)
                {
                    _IsWorkLoopRunning = true;
                    _AgentInitializedCallback = agentInitializedCallback;

                    // The continuation runs only when WorkLoop faults, that is when
                    // ContinueAllLearning throws. Without a supplied handler, the base exception
                    // is logged.
                    Task.Run(WorkLoop).ContinueWith(exceptionHandler ?? new Action<Task>(task => 
                        _Logger.Error($"{nameof(WorkLoop)}: exception {task.Exception?.GetBaseException()}")),
                        TaskContinuationOptions.OnlyOnFaulted);

                    // Blocks while holding the lock until WorkLoop finishes ContinueAllLearning.
                    // WorkLoop's finally sets the event on failure too, so a failed start returns
                    // promptly instead of after 30 seconds; returning does not mean startup
                    // succeeded.
                    _OnStartEvent.WaitOne(_WaitTimeOut);
                }
            }
        }

        // Stop DynamicLearning WorkLoop
        public void StopWorker()
        {
            lock (_LockWorkerRunningObj)
            {
                if (_IsWorkLoopRunning)
                {
                    _IsWorkLoopRunning = false;
                    // Wakes the worker from its wait so it sees the cleared flag; otherwise it
                    // would sleep until the next task arrived.
                    _QueueEvent.Set();
                    // Returns once WorkLoop has called StopAllLearning, or after 30 seconds.
                    _OnStopEvent.WaitOne(_WaitTimeOut);
                }
            }
        }

        /// <summary>
        /// Initialize dynamic learning
        /// </summary>
        public void Initialize()
        {
            // Registers the event manager's native callbacks with the library and turns a false
            // result into an exception; it does not read or change the worker's flags.
            if(!_DynamicLearningWrapper.Init(
                AppPerformanceEventManager.LearningStatusChangeCallbackNative,
                AppPerformanceEventManager.LearningCompletedCallbackNative
                ))
            {
                throw new Exception("Failed to initialize DynamicLearning");
            }
        }

        // Task consume loop
        private void WorkLoop()
        {
            // Set before the native resume, so requests made meanwhile are queued rather than
            // refused.
            _IsDynamicLearningInit = true;

            try
            {
                _DynamicLearningWrapper.ContinueAllLearning();
            }
            catch (Exception e)
            {
                // Resetting both flags lets a later StartWorker launch a new loop and makes
                // requests fail in the meantime; the rethrow faults the task and so triggers the
                // handler from StartWorker.
                _IsWorkLoopRunning = false;
                _IsDynamicLearningInit = false;
                throw new Exception("Failure in DynamicLearning Dll", e);
            }
            finally
            {
                // Signaled on success and on failure, so StartWorker is always released.
                _OnStartEvent.Set();
            }

            // Runs on the worker thread after the library has resumed and before any queued task
            // is handled.
            _AgentInitializedCallback?.Invoke();

            while (_IsWorkLoopRunning)
            {
                // Callers adding tasks block here until the current drain, including its native
                // calls, ends.
                lock (_LockQueueObj)
                {
                    while (_LearningTaskQueue.Count != 0)
                    {
                        try
                        {
                            var t = _LearningTaskQueue.Dequeue();
                            // A task type without a strategy is dropped silently; the result code
                            // returned by DoLearningTask is not used here.
                            GetLearningTaskStrategy(t.TaskType)?.DoLearningTask(t, _DynamicLearningWrapper);
                        }
                        catch (Exception e)
                        {
                            // Catching per task keeps one failing task from ending the loop or
                            // abandoning the rest of the queue.
                            _Logger.Error($"{nameof(WorkLoop)}: Handle Task Error", e);
                        }
                    }
                }
                // If a task was enqueued after the drain released the lock, its Set is already
                // pending, so this returns at once and the next pass handles it.
                _QueueEvent.WaitOne();
            }

            // Cleared before StopAllLearning so new requests are refused during shutdown. Tasks
            // still queued now stay in the same queue and are drained if the worker is started
            // again.
            _IsDynamicLearningInit = false;

            _DynamicLearningWrapper.StopAllLearning();

            // Releases StopWorker.
            _OnStopEvent.Set();
        }

        /// <summary>
        /// Each call builds a fresh strategy; a task type not listed yields null, which WorkLoop
        /// skips.
        /// </summary>
        private IDynamicLearningTaskStrategy GetLearningTaskStrategy(DynamicLearningTaskType taskType)
        {
            IDynamicLearningTaskStrategy strategy = null;
            switch (taskType)
            {
                case DynamicLearningTaskType.StartLearning:
                    {
                        strategy = new StartLearningTaskStrategy();
                        break;
                    }
                case DynamicLearningTaskType.PauseLearning:
                    {
                        strategy = new PauseLearningTaskStrategy();
                        break;
                    }
                case DynamicLearningTaskType.ResumeLearning:
                    {
                        strategy = new ResumeLearningTaskStrategy();
                        break;
                    }
                case DynamicLearningTaskType.CancelAndDeleteLearning:
                    {
                        strategy = new CancelAndDeleteLearningTaskStrategy();
                        break;
                    }
            }
            return strategy;
        }

        private bool AddTaskToQueue(DynamicLearningTask task)
        {
            // Requests made before StartWorker or after StopWorker are refused, not buffered.
            if(!_IsDynamicLearningInit)
            {
                _Logger.Error($"{nameof(AddTaskToQueue)}: DynamicLearning has not been initialized");
                return false;
            }
            lock (_LockQueueObj)
            {
                _LearningTaskQueue.Enqueue(task);
            }
            // Signaled after the lock is released so the worker can take it straight away.
            _QueueEvent.Set();
            // True means the task is queued, not that it ran; the native outcome is only logged by
            // the strategy.
            return true;
        }

        /// <summary>
        /// Example: with 'Editor' already listed, StartLearning("editor", "editor.exe", 3) fails at
        /// the case-insensitive duplicate check, before the process name is examined.
        /// </summary>
        public bool StartLearning(string name, string processName, int priority)
        {
            if(!IsApplicationNameValid(name))
            {
                return false;
            }

            // the same application may already be in the list but status=NTFY
            if (IsApplicationInLearningList(name, out string existingProfileName))
            {
                _Logger.Error($"StartLearning: Application {existingProfileName} has already been in the learning list, duplicated name.");
                return false;
            }

            if (!IsProcessNameValid(processName))
            {
                _Logger.Error($"{nameof(StartLearning)}: Invalid process name");
                return false;
            }

            var task = new DynamicLearningTask
            {
                TaskType = DynamicLearningTaskType.StartLearning,
            };
            task.Arguments.Add(DynamicLearningArgumentType.ApplicationName, name);
            task.Arguments.Add(DynamicLearningArgumentType.ProcessName, processName);
            // All arguments are stored as strings; StartLearningTaskStrategy parses the priority
            // back and raises anything below 1 to 1.
            task.Arguments.Add(DynamicLearningArgumentType.Priority, priority.ToString());

            return AddTaskToQueue(task);
        }

        public bool PauseLearning(string name)
        {
            if (!IsApplicationNameValid(name))
            {
                return false;
            }

            if (!IsApplicationInLearningList(name, out string existingProfileName))
            {
                _Logger.Error($"{nameof(PauseLearning)}: Application {name} not in the learning list");
                return false;
            }

            // Only an application whose status is currently Learning can be paused; the status is
            // read now, on the caller's thread.
            if (!IsLearningStatusMatched(existingProfileName, LearningAppStatus.Learning))
            {
                _Logger.Error($"{nameof(PauseLearning)}: Cannot pause a non-learning application {existingProfileName}");
                return false;
            }

            var task = new DynamicLearningTask
            {
                TaskType = DynamicLearningTaskType.PauseLearning,
            };
            // The library's own spelling is queued, so "EDITOR" becomes "Editor" if that is how
            // the library lists it.
            task.Arguments.Add(DynamicLearningArgumentType.ApplicationName, existingProfileName);

            return AddTaskToQueue(task);
        }

        public bool ResumeLearning(string name)
        {
            if (!IsApplicationNameValid(name))
            {
                return false;
            }

            if (!IsApplicationInLearningList(name, out string existingProfileName))
            {
                _Logger.Error($"{nameof(ResumeLearning)}: Application {name} not in the learning list");
                return false;
            }

            // Only an application in LearningPaused can be resumed.
            if (!IsLearningStatusMatched(existingProfileName, LearningAppStatus.LearningPaused))
            {
                _Logger.Error($"{nameof(ResumeLearning)}: Cannot resume a non-pause application {existingProfileName}");
                return false;
            }

            var task = new DynamicLearningTask
            {
                TaskType = DynamicLearningTaskType.ResumeLearning,
            };
            // As in PauseLearning, the library's spelling of the name is queued.
            task.Arguments.Add(DynamicLearningArgumentType.ApplicationName, existingProfileName);

            return AddTaskToQueue(task);
        }

        /// <summary>
        /// The name is queued as given, without the length, list or status checks the other
        /// requests run; only the check in AddTaskToQueue applies.
        /// </summary>
        public bool CancelAndDeleteLearning(string name)
        {
            var task = new DynamicLearningTask
            {
                TaskType = DynamicLearningTaskType.CancelAndDeleteLearning,
            };
            task.Arguments.Add(DynamicLearningArgumentType.ApplicationName, name);

            return AddTaskToQueue(task);
        }

        /// <summary>
        /// Runs on the caller's thread instead of through the queue, so it can run while the worker
        /// is handling tasks.
        /// </summary>
        public bool SetAppPriority(string name, int priority)
        {
            if (!_IsDynamicLearningInit)
            {
                _Logger.Error($"{nameof(SetAppPriority)}: DynamicLearning has not been initialized");
                return false;
            }
            if (!IsApplicationNameValid(name))
            {
                return false;
            }

            if (!IsApplicationInLearningList(name, out string existingProfileName))
            {
                _Logger.Error($"{nameof(SetAppPriority)}: Application {name} not in the learning list");
                return false;
            }

            // The native call takes parallel arrays, so one name and one priority become
            // one-element arrays paired by index.
            var applicationNames = new string[] { existingProfileName };
            var priorities = new int[] { priority };

            var hr = _DynamicLearningWrapper.SetAppPriority(applicationNames, priorities);
            if (hr != 0) // 0 == success
            {
                _Logger.Error($"{nameof(SetAppPriority)}: Failed to set app priority with hr: {hr}");
                return false;
            }

            return true;
        }

        public bool GetLearningData(string name, out string processName,
                out LearningAppStatus status, out double percentLearned, out int priority)
        {
            processName = string.Empty;
            status = LearningAppStatus.Unknown;
            percentLearned = 0.0;
            priority = 1;

            // The defaults above are overwritten, since the wrapper must assign every out
            // parameter. There is no worker check, so this also works before StartWorker.
            var hr = _DynamicLearningWrapper.GetLearningData(name, out processName, out status, out percentLearned, out priority);
            if (hr != 0) // 0 == success
            {
                _Logger.Error($"{nameof(GetLearningData)}: Failed to get learning status {name} with hr: {hr}");
                return false;
            }

            return true;
        }

        public bool ListAllProcessesBeingLearned(int maxLimitApp, out string[] names)
        {
            // maxLimitApp is passed to the wrapper unchanged as the cap on returned names; no
            // worker check is made.
            var hr = _DynamicLearningWrapper.ListAllProcessesBeingLearned(maxLimitApp, out names);
            if (hr != 0) // 0 == success
            {
                _Logger.Error($"{nameof(ListAllProcessesBeingLearned)}: failed with hr: {hr}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts 1 to 128 characters; a 129-character name is logged and rejected.
        /// </summary>
        private bool IsApplicationNameValid(string name)
        {
            int max_length = 128;

            if (string.IsNullOrEmpty(name))
            {
                _Logger.Error($"{nameof(IsApplicationNameValid)}: Null or empty application name");
                return false;
            }
            if (name.Length > max_length)
            {
                _Logger.Error($"{nameof(IsApplicationNameValid)}: Application name {name} exceeds {max_length}");
                return false;
            }
            return true;
        }


        /// <summary>
        /// check Process Name
        /// 1. Not null or empty
        /// 2. Not exceed 259 length
        /// 3. End with exe 
        /// 4. Process Name not exists in database when status != NTFY
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        private bool IsProcessNameValid(string processName)
        {
            // The same configured limit caps the listing used here and in
            // IsApplicationInLearningList.
            int maxLimitApp = (int)Settings.MaximumLearningApplication.Value;
            int processNameMaxLength = 259;

            if (string.IsNullOrEmpty(processName))
            {
                _Logger.Error($"{nameof(IsProcessNameValid)}: Null or empty application process Name");
                return false;
            }

            if (processName.Length > processNameMaxLength)
            {
                _Logger.Error($"{nameof(IsProcessNameValid)}: Process name exceeds {processNameMaxLength}");
                return false;
            }

            // Case-insensitive suffix check: "Game.EXE" passes, "game.bat" fails.
            if (!processName.ToLowerInvariant().EndsWith(".exe"))
            {
                _Logger.Error($"{nameof(IsProcessNameValid)}: ProcessName - {processName} is not end with .exe ");                
                return false;
            }

            // A failed listing rejects the process name, so StartLearning fails whenever the
            // library cannot be queried.
            if (!ListAllProcessesBeingLearned(maxLimitApp, out string[] names))
            {
                return false;
            }
            else
            {
                // check whether process name already exist
                foreach (var item in names)
                {
                    if (string.IsNullOrEmpty(item))
                    {
                        continue;
                    }

                    // Entries whose data cannot be read are skipped, not treated as conflicts.
                    var isSuccess = GetLearningData(item, out var existProcessName, out var status, out var percentLearned, out var priority);
                    if (!isSuccess)
                    {
                        continue;
                    }

                    // Example: "game.exe" is rejected while another entry holds "GAME.EXE" in any
                    // status but LearningComplete; once that entry completes, the same process can
                    // be started under a new name.
                    if (string.Compare(existProcessName, processName, true, CultureInfo.InvariantCulture) == 0 && status != LearningAppStatus.LearningComplete)
                    {
                        _Logger.Error($"{nameof(IsProcessNameValid)}: Process name {processName} already existed and is learning");
                        return false;
                    }
                }
            }

            return true;
        }

        private bool IsLearningStatusMatched(string name, LearningAppStatus learningAppStatus)
        {
            // False both when the status differs and when the data lookup fails.
            var isSuccess = GetLearningData(name, out var processName, out var status, out var percentLearned, out var priority);
            if (!isSuccess)
            {
                return false;
            }
            return status == learningAppStatus;
        }
              
        /// <summary>
        /// check whether app name is in learning name list
        /// </summary>
        /// <param name="name">the name of the application to check if in learning</param>
        /// <param name="appName">the name of the application found, which has same application name as the input name</param>
        /// <returns></returns>
        public bool IsApplicationInLearningList(string name, out string appName)
        {
            appName = string.Empty;
            // A failed listing is reported the same way as "not found".
            var isSuccess = ListAllProcessesBeingLearned((int)Settings.MaximumLearningApplication.Value, out string[] profileNames);
            if(!isSuccess)
            {
                return false;
            }
            foreach (var profileName in profileNames)
            {
                // Ordinal, case-insensitive match; the first hit is returned, with the library's
                // spelling in appName.
                if (string.Equals(name, profileName, StringComparison.OrdinalIgnoreCase))
                {
                    appName = profileName;
                    return true;
                }
            }
            return false;
        }
    }
}
