using System.Collections.Generic;
using System.Xml.Serialization;

namespace RalveZa.Contract.Analytics
{
    /// <summary>
    /// Enumeration for workload type being analyzed
    /// </summary>
    public enum WorkloadType
    {
        /// <summary>
        /// CPU workload
        /// </summary>
        [XmlEnum(Name = "CPU")]
        Cpu,

        /// <summary>
        /// Disk workload
        /// </summary>
        [XmlEnum(Name = "Disk")]
        Disk,

        /// <summary>
        /// Memory workload
        /// </summary>
        [XmlEnum(Name = "Memory")]
        Memory,

        /// <summary>
        /// GPU workload
        /// </summary>
        [XmlEnum(Name = "GPU")]
        Gpu,
    }

    /// <summary>
    /// Enumeration for series type
    /// </summary>
    public enum SeriesType
    {
        /// <summary>
        /// Utilization
        /// </summary>
        [XmlEnum(Name = "Utilization")]
        Utilization,

        /// <summary>
        /// Turbo
        /// </summary>
        [XmlEnum(Name = "Turbo")]
        Turbo,

        /// <summary>
        /// Read
        /// </summary>
        [XmlEnum(Name = "Read")]
        Read,

        /// <summary>
        /// Write
        /// </summary>
        [XmlEnum(Name = "Write")]
        Write,

        /// <summary>
        /// PagePerSecond
        /// </summary>
        [XmlEnum(Name = "PagePerSecond")]
        PagePerSecond,

        /// <summary>
        /// GpuMemory
        /// </summary>
        [XmlEnum(Name = "GpuMemory")]
        GpuMemory,

        /// <summary>
        /// FanSpeed
        /// </summary>
        [XmlEnum(Name = "FanSpeed")]
        FanSpeed,

        /// <summary>
        /// Temperature
        /// </summary>
        [XmlEnum(Name = "Temperature")]
        Temperature
    }

    /// <summary>
    /// Enumeration for DDV Status
    /// </summary>
    public enum DdvStatus
    {
        /// <summary>
        /// DDV Installed Properly
        /// </summary>
        Normal,

        /// <summary>
        /// DDV Not Installed
        /// </summary>
        UnInstalled,

        /// <summary>
        /// DDV Installed But Not Fully Initialized - ex. Configuration Not Completed.
        /// </summary>
        UnInitialized
    }

    /// <summary>
    /// IAnalytics Interface definition
    /// </summary>
    public interface IAnalytics : IContract
    {
        #region Ddv Methods

        /// <summary>
        /// Gets the DDV status.
        /// </summary>
        /// <returns>indicates installation status</returns>
        /// <remarks>
        /// use DdvStatus.Normal when DDV installed properly
        /// use DdvStatus.UnInstalled when DDV not installed
        /// use DdvStatus.UnInitialized when DDV installed but not initialized
        /// </remarks>
        DdvStatus GetDdvStatus();

        #endregion Ddv Methods

        #region Workload Analysis

        /// <summary>
        ///     This method will start the Analytics workload report.
        /// </summary>
        /// <param name="duration">Duration of workload in minutes, value should between 1 to 1440</param>
        void StartWorkloadAnalysis(uint duration);

        /// <summary>
        ///     This method will stop the Analytics workload report.
        /// </summary>
        void StopWorkloadAnalysis();

        /// <summary>
        ///     This method indicate whether workload analysis running or not.
        /// </summary>
        bool IsWorkloadAnalysisRunning();

        #endregion Workload Analysis

        #region System Analysis

        /// <summary>
        ///     This method will start the Analytics system report.
        /// </summary>
        /// <param name="frequency">Frequency of report generation in secs, value should between 1 to 7200</param>
        /// <param name="reportCount">Maximum number of report allowed to generate, value should between 10 to 120</param>
        void StartSystemAnalysis(uint frequency, uint reportCount);

        /// <summary>
        ///     This method will stop the Analytics system report.
        /// </summary>
        void StopSystemAnalysis();

        /// <summary>
        ///     This method indicate whether system analysis running or not.
        /// </summary>
        bool IsSystemAnalysisRunning();

        /// <summary>
        ///     Method used to get complete CPU information
        /// </summary>
        /// <returns>ProcessorInformation</returns>
        ProcessorInformation GetAllProcessorInformation();

        /// <summary>
        ///     Method used to get complete System information
        /// </summary>
        /// <returns>SystemInformation</returns>
        SystemInformation GetSystemInformation();

        #endregion System Analysis

        #region Get Reports

        /// <summary>
        ///     This method will return the Analytics workload report.
        /// </summary>
        /// <returns>Workload report in JSON format</returns>
        string GetWorkloadReport();

        /// <summary>
        ///     This method will return the Analytics system report.
        /// </summary>
        /// <returns>List of system report in JSON format</returns>
        List<SystemReport> GetSystemReports();

        /// <summary>
        ///     This method is used to get configured workload report
        ///     @param : void
        ///     @return :WorkloadAnalysisInfo structure that contains workload configuration for Configured Timespan, No Of Samples and Frequency(in ms)
        /// </summary>
        WorkloadAnalysisInfo GetWorkloadAnalysisInfo();

        /// <summary>
        ///     This method is used to get configured system report
        ///     @param : void
        ///     @return :SystemAnalysisInfo structure that contains system report configuration for Frequency(in ms) and Maximum Reports Allowed
        /// </summary>
        SystemAnalysisInfo GetSystemAnalysisInfo();

        #endregion Get Reports
    }
}
