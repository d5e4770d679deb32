/*
 * Implements IAnalytics on the client side by turning each interface call into a call to the
 * inherited Execute, passing the method's own name through nameof along with its arguments. Calls
 * that return data use Execute<T> with the interface's declared return type as T, and void calls
 * use the form with no type argument. The proxy keeps no state of its own: the ClientInfo and
 * ICommandRouter given to the constructor go straight to the Proxy<IAnalytics> base.
 */
using RalveZa.Contract.Common;
using RalveZa.Contract.Analytics;
using RalveZa.Contract.Toast;
using System.Collections.Generic;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class AnalyticsProxy : Proxy<IAnalytics>, IAnalytics
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public AnalyticsProxy(ClientInfo clientInfo, ICommandRouter commandRouter)
            : base(clientInfo, commandRouter)
        {
        }

        #endregion Constructor

        #region IAnalytics

        public DdvStatus GetDdvStatus()
        {
            // nameof yields the literal "GetDdvStatus", so renaming the method also changes the
            // name string that Execute receives.
            return Execute<DdvStatus>(nameof(GetDdvStatus));
        }

        public void StartWorkloadAnalysis(uint duration)
        {
            // The uint parameter keeps negative durations from reaching Execute at all.
            Execute(nameof(StartWorkloadAnalysis), duration);
        }

        public void StopWorkloadAnalysis()
        {
            Execute(nameof(StopWorkloadAnalysis));
        }

        public bool IsWorkloadAnalysisRunning()
        {
            return Execute<bool>(nameof(IsWorkloadAnalysisRunning));
        }

        public void StartSystemAnalysis(uint frequency, uint reportCount)
        {
            // frequency and reportCount go to Execute in declared order, so swapping the
            // parameters would swap the values it receives.
            Execute(nameof(StartSystemAnalysis), frequency, reportCount);
        }

        public void StopSystemAnalysis()
        {
            Execute(nameof(StopSystemAnalysis));
        }

        public bool IsSystemAnalysisRunning()
        {
            return Execute<bool>(nameof(IsSystemAnalysisRunning));
        }

        public ProcessorInformation GetAllProcessorInformation()
        {
            return Execute<ProcessorInformation>(nameof(GetAllProcessorInformation));
        }

        public SystemInformation GetSystemInformation()
        {
            return Execute<SystemInformation>(nameof(GetSystemInformation));
        }

        public string GetWorkloadReport()
        {
            return Execute<string>(nameof(GetWorkloadReport));
        }

        public List<SystemReport> GetSystemReports()
        {
            // The type argument is the whole List<SystemReport>, so one call returns every report
            // together.
            return Execute<List<SystemReport>>(nameof(GetSystemReports));
        }

        public WorkloadAnalysisInfo GetWorkloadAnalysisInfo()
        {
            return Execute<WorkloadAnalysisInfo>(nameof(GetWorkloadAnalysisInfo));
        }

        public SystemAnalysisInfo GetSystemAnalysisInfo()
        {
            return Execute<SystemAnalysisInfo>(nameof(GetSystemAnalysisInfo));
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }

        #endregion IAnalytics
    }
}
