// Stands in for System.Management.ManagementEventWatcher (WMI, Windows only): from Start to Stop, polls the source of its
// event class (the process list for Win32_ProcessStartTrace / Win32_ProcessStopTrace, the event folder for the others)
// and raises EventArrived for each event that the query's class, namespace and condition select.
using System.Threading;

namespace System.Management
{
    public class ManagementEventWatcher
    {
        private static readonly TimeSpan _PollInterval = TimeSpan.FromMilliseconds(200);
        private readonly ManagementScope _Scope;
        private readonly WqlEventQuery _Query;
        private ManualResetEvent _Stopped;

        public ManagementEventWatcher(string query) : this(new ManagementScope(), new WqlEventQuery(query))
        {
        }

        public ManagementEventWatcher(WqlEventQuery query) : this(new ManagementScope(), query)
        {
        }

        public ManagementEventWatcher(ManagementScope scope, WqlEventQuery query)
        {
            _Scope = scope;
            _Query = query;
        }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            var query = new WqlQuery(_Query.QueryString);
            bool processTrace = query.ClassName.Equals("Win32_ProcessStartTrace", StringComparison.OrdinalIgnoreCase);
            var poll = processTrace || query.ClassName.Equals("Win32_ProcessStopTrace", StringComparison.OrdinalIgnoreCase)
                ? ProcessList.CreateTracePoll(processTrace)
                : EventFolder.CreatePoll();
            var stopped = new ManualResetEvent(false);
            Stop();
            _Stopped = stopped;
            new Thread(() =>
            {
                while (!stopped.WaitOne(_PollInterval))
                {
                    foreach (ManagementBaseObject newEvent in poll())
                    {
                        if (newEvent.ClassName.Equals(query.ClassName, StringComparison.OrdinalIgnoreCase)
                            && (newEvent.NamespacePath == "" || newEvent.NamespacePath == _Scope.NamespacePath) && query.Matches(newEvent))
                        {
                            Raise(new EventArrivedEventArgs(newEvent.CopyTo(new ManagementBaseObject(newEvent.NamespacePath, newEvent.ClassName), query.PropertyNames)));
                        }
                    }
                }
            }) { IsBackground = true, Name = "WMI event watcher" }.Start();
        }

        /// <summary>
        ///     Gives the event to each handler; as WMI, an exception of a handler ends neither the others nor the process
        ///     (here it is written to the standard error).
        /// </summary>
        private void Raise(EventArrivedEventArgs e)
        {
            foreach (EventArrivedEventHandler handler in EventArrived?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    handler(this, e);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"WMI event watcher: {e.NewEvent.ClassName} event dropped: {ex}");
                }
            }
        }

        public void Stop()
        {
            _Stopped?.Set();
            _Stopped = null;
        }
    }
}
