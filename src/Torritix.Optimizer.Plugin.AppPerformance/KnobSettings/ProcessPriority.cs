/*
 * Raises the Windows priority of processes named by knob parameters and keeps enforcing it from a
 * background thread while the matching profiles run. TryParsePriorityParameter splits a
 * "processName:priority" parameter, and SetProcessPriorityClass validates the priority, boosts the
 * processes running now and records the name in a shared map. The thread started by Start revisits
 * that map every five minutes, or sooner after Stop signals. Each pass asks the profile store for
 * the process's profile state, drops finished or absent entries, and applies the priority to
 * matching processes and their descendants. The map is locked on itself, and thread start and stop
 * state is locked on _ThreadLocker.
 */
namespace RalveZa.Plugin.AppPerformance.KnobSettings
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Threading;
    using Torritix.Obviria.Logger;
    using RalveZa.Plugin.AppPerformance.ProfileManagement;

    /// <summary>
    /// Class manages the process priority knob for multiple process names in a thread
    /// </summary>
    internal sealed class ProcessPriority
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(KnobProxy));
        private static readonly IProfileStore _ProfileStore = ProfileStore.Instance;
        /// <summary>
        /// Guards the _Thread and _Stopping transitions made by Start, Stop and ThreadStopped.
        /// </summary>
        private static readonly object _ThreadLocker = new object();
        /// <summary>
        /// Set by Stop to cut the monitor's wait short; Start resets it before each new thread.
        /// </summary>
        private static readonly ManualResetEvent _ShutdownEvent = new ManualResetEvent(false);
        private static readonly TimeSpan _CheckInterval = TimeSpan.FromMinutes(5);
        /// <summary>
        /// The lookup ignores case, so "high" and "HIGH" also resolve; any name other than High is
        /// rejected by SetProcessPriorityClass.
        /// </summary>
        private static readonly Dictionary<string, ProcessPriorityClass> _PriorityClassMapping = new Dictionary<string, ProcessPriorityClass>(StringComparer.InvariantCultureIgnoreCase)
        {
            { "High", ProcessPriorityClass.High },
        };

        /// <summary>
        /// Maps process names as given, possibly with an extension, to the priority to keep
        /// enforcing. Callers and the monitor thread share it under a lock on this dictionary. The
        /// default comparer is ordinal, so "App.exe" and "app.exe" are separate keys.
        /// </summary>
        private static readonly Dictionary<string, ProcessPriorityClass> _ProcessPriorityMap = new Dictionary<string, ProcessPriorityClass>();

        /// <summary>
        /// Parse knob parameter in the form "processName:priority".
        /// </summary>
        /// <param name="parameter">Knob parameter</param>
        /// <param name="processName">Process name</param>
        /// <param name="priority">Priority class name</param>
        /// <returns>True if parameter is valid, false otherwise</returns>
        public static bool TryParsePriorityParameter(string parameter, out string processName, out string priority)
        {
            processName = null;
            priority = null;

            // Empty parts are kept, so exactly one colon is required: "game.exe:High" gives two
            // parts, while "a:b:c" gives three and fails. A null parameter gives null parts and
            // also fails.
            var parts = parameter?.Split(new[] { ':' }, StringSplitOptions.None);

            if (parts == null || parts.Length != 2)
            {
                _Logger.Info($"{nameof(TryParsePriorityParameter)}: Unsupported value for knob process priority. {parameter}");
                return false;
            }

            // Blank halves such as ":High" or "game.exe: " fail without logging.
            if (String.IsNullOrWhiteSpace(parts[0]) || String.IsNullOrWhiteSpace(parts[1]))
            {
                return false;
            }

            processName = parts[0];
            // The priority text is not checked here; SetProcessPriorityClass does the lookup.
            priority = parts[1];
            return true;
        }

        /// <summary>
        /// Set priority class of running processes and keep monitoring the process name.
        /// </summary>
        /// <param name="processName">Process name</param>
        /// <param name="priorityClassString">Priority class name</param>
        /// <returns>True if priority class is valid, false otherwise</returns>
        public static bool SetProcessPriorityClass(string processName, string priorityClassString)
        {
            if (String.IsNullOrWhiteSpace(priorityClassString))
            {
                _Logger.Warn($"{nameof(SetProcessPriorityClass)}: Priority {priorityClassString} can not be null, empty or consists only of white-space characters.");
                return false;
            }

            // The out value is only used after a successful lookup, so an unknown name returns
            // before any process is touched.
            if (!_PriorityClassMapping.TryGetValue(priorityClassString, out var priorityClass))
            {
                _Logger.Warn($"{nameof(SetProcessPriorityClass)}: Priority {priorityClassString} is invalid.");
                return false;
            }

            // GetProcessesByName expects no extension, so "game.exe" matches running "game"
            // processes. Only those top-level processes are raised here; their children are raised
            // later by the monitor thread.
            foreach (var process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(processName)))
            {
                SetProcessPriority(process, priorityClass);
            }

            // The name is recorded even if no process is running yet, so the monitor can act
            // later. Calling again with the same name replaces its priority.
            lock (_ProcessPriorityMap)
            {
                _ProcessPriorityMap[processName] = priorityClass;
            }

            return true;
        }

        #region Thread
        private static volatile Thread _Thread;
        private static volatile bool _Stopping = false;

        /// <summary>
        /// Start thread to monitor process priority.
        /// </summary>
        /// <returns>True if thread is started, false otherwise</returns>
        public static bool Start()
        {
            try
            {
                lock (_ThreadLocker)
                {
                    // A previous thread has been signalled but has not finished yet; starting
                    // another would run two monitor loops over the same map.
                    if (_Stopping)
                    {
                        _Logger.Info("Start: Thread is still stopping");
                        return false;
                    }

                    if (_Thread != null)
                    {
                        _Logger.Info("Start: Thread already started");
                        return true;
                    }

                    // The combined delegate runs MonitorProcessPriority and then ThreadStopped on
                    // the same thread, so _Thread and _Stopping are cleared only after the loop
                    // has exited.
                    _Thread = new Thread((ThreadStart)MonitorProcessPriority + ThreadStopped)
                    {
                        IsBackground = true
                    };

                    // Clears a Set left by an earlier Stop; otherwise every wait in the new loop
                    // would return at once.
                    _ShutdownEvent.Reset();
                    _Thread.Start();
                    _Logger.Info("Start: Thread started");
                }
            }
            catch (Exception e)
            {
                _Logger.Error("Start: Failed to start ProcessPriority thread", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// <para>Stop ProcessPriority thread.</para>
        /// <para>It returns true after signal for stop is sent successfully.</para>
        /// <para>Thread need some more time to stop eventually.</para>
        /// </summary>
        /// <returns>True if signal is sent successfully, false otherwise</returns>
        public static bool Stop()
        {
            try
            {
                lock (_ThreadLocker)
                {
                    if (_Stopping)
                    {
                        _Logger.Info("Stop: Thread is stopping");
                        return true;
                    }

                    if (_Thread == null)
                    {
                        _Logger.Info("Stop: Thread is not running");
                        return true;
                    }

                    // _Stopping stays true until ThreadStopped runs, so Start returns false during
                    // that window. The loop sees the flag after its wait wakes.
                    _Stopping = true;
                    _ShutdownEvent.Set();
                    _Logger.Info("Stop: Gracefully stop ProcessPriority thread");
                }
            }
            catch (Exception e)
            {
                _Logger.Error("Stop: Failed to gracefully stop ProcessPriority thread", e);
                return false;
            }

            return true;
        }

        private static void ThreadStopped()
        {
            // Locks on the same object as Start and Stop so that a concurrent Start sees either
            // the old thread or a fully cleared state.
            lock (_ThreadLocker)
            {
                _Stopping = false;
                _Thread = null;
            }
        }

        /// <summary>
        /// Get child processes.
        /// </summary>
        /// <param name="process">Process</param>
        /// <returns>Child process</returns>
        private static List<Process> GetChildProcesses(Process process)
        {
            List<Process> children = new List<Process>();

            try
            {
                // Queries WMI for direct children only, matched by ParentProcessID.
                ManagementObjectSearcher mos = new ManagementObjectSearcher(String.Format("Select * From Win32_Process Where ParentProcessID={0}", process.Id));
                foreach (ManagementObject mo in mos.Get())
                {
                    // If a child exits before GetProcessById, the exception ends the loop, and the
                    // children collected up to that point are still returned.
                    children.Add(Process.GetProcessById(Convert.ToInt32(mo["ProcessID"])));
                }
            }
            catch (Exception e)
            {
                _Logger.Warn("GetChildProcesses: Cannot get child processes info.", e);
            }

            return children;
        }

        /// <summary>
        /// Get all family process. -- Not include itself.
        /// </summary>
        private static void AddFamilyMember(List<Process> family, List<Process> processes, string processNameWithoutExtension)
        {
            foreach (var process in processes)
            {
                var children = GetChildProcesses(process);
                // Drops children that share the target name, since GetProcessesByName already
                // supplies them as top-level entries. Also drops children whose name can no longer
                // be read because they have exited.
                children.RemoveAll(p => { try { return p.ProcessName == processNameWithoutExtension; } catch (InvalidOperationException) { return true; } });
                family.AddRange(children);

                // Recurses depth-first, so grandchildren and deeper descendants are added; the
                // starting processes themselves are never added to family.
                AddFamilyMember(family, children, processNameWithoutExtension);
            }
        }

        /// <summary>
        /// Set priority of process.
        /// </summary>
        /// <param name="process">Process</param>
        /// <param name="priority">Process priority</param>
        private static void SetProcessPriority(Process process, ProcessPriorityClass priority)
        {
            try
            {
                // Only supports High now, KISS.
                if (priority == ProcessPriorityClass.High)
                { 
                    // Process Priority Class: Normal --> AboveNormal --> High --> RealTime
                    if (process.PriorityClass != ProcessPriorityClass.High && process.PriorityClass != ProcessPriorityClass.RealTime)
                    { 
                        process.PriorityClass = priority;
                    }
                }
                else
                {
                    _Logger.Warn($"{nameof(SetProcessPriority)}: Unsupported priority class. {priority}");
                }
            }
            catch (Exception e)
            {
                _Logger.Warn("SetProcessPriority: Failed to set process priority.", e);
            }
        }

        internal enum ExecutionState
        { 
            NotExecuting,
            Executing,
            Executed,
        }

        /// <summary>
        /// The result is Executed as soon as any profile has completed or partially completed.
        /// Otherwise it is Executing if any profile is executing, and NotExecuting if no profile
        /// exists. For example, [Executing, Completed] gives Executed, and [Executing,
        /// NotExecuting] gives Executing.
        /// </summary>
        private static ExecutionState IsProfileExecuted(string processName)
        {
            var result = ExecutionState.NotExecuting;

            var profiles = _ProfileStore.GetProfilesByProcessName(processName);

            if (profiles == null)
            {
                // No profile is triggered by the process name.
                return result;
            }

            foreach (var profile in profiles)
            {
                switch (profile.ExecutionState)
                {
                    case ProfileExecutionState.Executing:
                        result = ExecutionState.Executing;
                        continue;
                    case ProfileExecutionState.ExecutionCompleted:
                    case ProfileExecutionState.ExecutionPartialCompleted: // This is triggered by using cached executed result. In this case it means the profile is executed.
                        return ProcessPriority.ExecutionState.Executed;
                    default:
                        continue;
                }
            }

            return result;
        }

        /// <summary>
        /// Uses do-while, so at least one pass runs even if Stop was signalled right after Start.
        /// Each pass holds the map lock while it queries WMI and sets priorities, so
        /// SetProcessPriorityClass blocks until the pass ends.
        /// </summary>
        private static void MonitorProcessPriority()
        {
            do
            {
                lock (_ProcessPriorityMap)
                {
                    // Removals are collected and applied after the loop, because removing from a
                    // dictionary while enumerating it throws.
                    List<string> removeKeys = new List<string>();

                    foreach (var pr in _ProcessPriorityMap)
                    {
                        var executionState = IsProfileExecuted(pr.Key);

                        switch (executionState)
                        {
                            case ExecutionState.NotExecuting:
                                // No profile for this process has started, or it has ended in some
                                // other state, so tracking stops. The name comes back only through
                                // another SetProcessPriorityClass call.
                                removeKeys.Add(pr.Key);
                                break;
                            case ExecutionState.Executing:
                                // Do not remove the key until the profile is executed.
                                break;
                            default:
                                // Matching processes are looked up again on every pass, so
                                // instances started since the last pass are also raised.
                                var processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(pr.Key)).ToList();

                                if (processes.Count == 0)
                                {
                                    // There is no process currently
                                    removeKeys.Add(pr.Key);
                                }
                                else
                                {
                                    // Set priority for processes and their child processes
                                    List<Process> targetProcesses = new List<Process>();
                                    targetProcesses.AddRange(processes);
                                    // Adds every descendant whose name differs from the target, so
                                    // helper processes started by the application are raised too.
                                    AddFamilyMember(targetProcesses, processes, Path.GetFileNameWithoutExtension(pr.Key));

                                    foreach (var process in targetProcesses)
                                    {
                                        SetProcessPriority(process, pr.Value);
                                    }
                                }
                                break;
                        }
                    }

                    foreach (var key in removeKeys)
                    {
                        _ProcessPriorityMap.Remove(key);
                    }
                }

                // Waits five minutes, or returns early once Stop sets the event.
                _ShutdownEvent.WaitOne(_CheckInterval);
            } while (!_Stopping);
        }
        #endregion
    }
}
