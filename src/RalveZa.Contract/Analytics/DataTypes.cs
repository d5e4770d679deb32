using System;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;
using System.Xml.Schema;
using System.IO;
using System.Linq;
using FC=Torritix.Obviria.FrameworkCore;
using RalveZa.Contract.Common;
using System.Runtime.Serialization;

namespace RalveZa.Contract.Analytics
{

   /// <summary>A structure holding advanced information about processor</summary>
   public struct ProcessorInformation
   {
      /// <summary>Gets or sets processor name</summary>
      public string Name { set; get; }
      /// <summary>Gets or sets socket count</summary>
      public int SocketCount { set; get; }
      /// <summary>Gets or sets core count</summary>
      public int CoreCount { set; get; }
      /// <summary>Gets or sets HyperThreading status</summary>
      public bool HyperThreadingEnabled { set; get; }
      // Gets or sets L1 cache size
      public uint L1CacheSize { set; get; }
      // Gets or sets L2 cache size
      public uint L2CacheSize { set; get; }
      // Gets or sets L3 cache size
      public uint L3CacheSize { set; get; }
      // Gets or sets logical processor count
      public int LogicalProcessorCount { set; get; }
   }

   /// <summary>A structure holding basic profiler information</summary>
   public struct SystemAnalysisInfo
   {
      /// <summary>Gets or sets report frequency in milliseconds</summary>
      public uint ReportFrequency { get; set; }
      /// <summary>Gets or sets max report count</summary>
      public uint ReportCount { get; set; }
      /// <summary>Gets or sets generated report count</summary>
      public uint GeneratedReportCount { get; set; }
      /// <summary>Gets or sets start time - UTC</summary>
      public DateTime StartTime { get; set; }
      /// <summary>Gets or sets end time - UTC</summary>
      public DateTime EndTime { get; set; }
      /// <summary>Parameterized constructor</summary>
      /// <param name="reportFrequency">Report frequency in milliseconds</param>
      /// <param name="reportCount">Max report count</param>
      /// <param name="generatedReportCount">Generated report count</param>
      /// <param name="startTime">Start time - UTC</param>
      /// <param name="endTime">End time - UTC</param>
      public SystemAnalysisInfo(uint reportFrequency, uint reportCount, uint generatedReportCount, DateTime startTime, DateTime endTime)
      {
         // Values are stored as given; nothing here checks that EndTime follows StartTime or that
         // GeneratedReportCount stays within ReportCount.
         ReportFrequency = reportFrequency;
         ReportCount = reportCount;
         GeneratedReportCount = generatedReportCount;
         StartTime = startTime;
         EndTime = endTime;
      }
   }

   /// <summary>A structure holding basic system information</summary>
   public struct SystemInformation
   {
      /// <summary>Gets or sets system name</summary>
      public string SystemName { get; set; }
      /// <summary>Gets or sets system service tag</summary>
      public string ServiceTag { get; set; }
      /// <summary>Gets or sets cpu model name</summary>
      public string Processor { get; set; }
      /// <summary>Gets or sets system memory in GB</summary>
      public string Memory { get; set; }
      /// <summary>Gets or sets graphics card model name</summary>
      public string Graphics { get; set; }
      /// <summary>Gets or sets display type</summary>
      public string Display { get; set; }
      /// <summary>Gets or sets disk type</summary>
      public string Disk { get; set; }
      /// <summary>Gets or sets network adapter</summary>
      public string Network { get; set; }
   }

   /// <summary>A structure defining system report</summary>
   [DataContract(Name = nameof(SystemReport))]
   public struct SystemReport
   {
      /// <summary>Gets or sets path to reports file</summary>
      [DataMember(Name = "FilePath")] public string FilePath { get; set; }
      /// <summary>Gets or sets report generation start time - UTC</summary>
      [DataMember(Name = "StartTime")] public DateTime StartTime { get; set; }
      /// <summary>Gets or sets report generation end time - UTC</summary>
      [DataMember(Name = "EndTime")] public DateTime EndTime { get; set; }
   }

   /// <summary>XmlTopProcess class</summary>
   [Serializable]
   public class TopProcessData
   {
      /// <summary>Gets or sets time</summary>
      [XmlAttribute]
      public double Time { get; set; }
      /// <summary>Gets or sets processes</summary>
      [XmlElement("Process")]
      public List<string> Processes { get; set; }
      /// <summary>Default constructor</summary>
      public TopProcessData()
      { }
   }

   /// <summary>XmlUtilization class</summary>
   [Serializable]
   public class UtilizationData
   {
      /// <summary>Gets or sets time</summary>
      [XmlAttribute]
      public double Time { get; set; }
      /// <summary>Gets or sets utilization</summary>
      [XmlAttribute]
      public double Utilization { get; set; }
      /// <summary>Default constructor</summary>
      public UtilizationData()
      { }
   }

   /// <summary>XmlWorkload class</summary>
   [Serializable]
   [XmlRoot("Workload")]
   public class Workload
   {
      /// <summary>Gets or sets type</summary>
      [XmlAttribute]
      public WorkloadType Type { get; set; }
      /// <summary>Gets or sets max utilization</summary>
      [XmlAttribute]
      public double MaxUtilization { get; set; }
      /// <summary>Gets or sets avg utilization</summary>
      [XmlAttribute]
      public double AvgUtilization { get; set; }
      ///<summary>Adds new series of values</summary>
      public void AddSeries(SeriesType type, SortedDictionary<double, double> series, SortedDictionary<double, string[]> processes = null)
      {
         // Each call appends a new series, so calling twice with the same type produces two Series
         // elements.
         var xmlSeries = new WorkloadSeries() { Type = type };

         // SortedDictionary enumerates in ascending key order, so utilizations are written by
         // increasing time. A null series throws here.
         foreach (KeyValuePair<double, double> item in series)
            xmlSeries.Utilizations.Add(new UtilizationData { Time = item.Key, Utilization = item.Value });

         // Processes are optional. Without them the series keeps an empty TopProcesses list and
         // writes no TopProcesses elements.
         if (processes != null)
         {
            // Each array is copied into a new list, so later changes to the caller's arrays don't
            // reach the series. A null array value throws.
            foreach (KeyValuePair<double, string[]> item in processes)
               xmlSeries.TopProcesses.Add(new TopProcessData { Time = item.Key, Processes = new List<string>(item.Value) });
         }

         DataSeries.Add(xmlSeries);
      }
      /// <summary>Gets or sets series</summary>
      [XmlElement("Series")]
      public List<WorkloadSeries> DataSeries { get; set; } = new List<WorkloadSeries>();
   }

   /// <summary>
   /// Xml WorkloadAnalysis class
   /// </summary>
   [Serializable]
   [XmlRoot("WorkloadAnalysis")]
   public class WorkloadAnalysis
   {
      /// <summary>Gets or sets version</summary>
      [XmlElement("Version")]
      public string Version { get; set; } = "1.0";
      /// <summary>Gets or sets analysed workload</summary>
      [XmlElement("Workload")]
      public List<Workload> Workloads { get; set; } = new List<Workload>();
      /// <summary>Serializes to xml file</summary>
      public bool Serialize(string filePath)
      {
         // Any failure, whether in serialization or in writing the file, is swallowed and reported
         // only as false.
         try
         {
            var ns = new XmlSerializerNamespaces();
            // Adding only the empty prefix stops the serializer from adding its default xsi and
            // xsd declarations to the root element.
            ns.Add(String.Empty, String.Empty); // xmlns="" xmlns:xsd="" xmlns:xsi=""

            var s = new XmlSerializer(typeof(WorkloadAnalysis));
            byte[] xmlContent;
            // Serializing into memory first means the target file is written only after the whole
            // document exists. A serialization error therefore leaves an existing file unchanged.
            using (var buffer = new MemoryStream())
            {
               // Encoding.UTF8 makes the writer emit a byte order mark ahead of the XML
               // declaration.
               using (var w = new XmlTextWriter(buffer, Encoding.UTF8) { Formatting = Formatting.Indented })
               {
                  s.Serialize(w, this, ns);
                  xmlContent = buffer.ToArray();
               }
            }

            // WriteAllBytes creates the file or replaces an existing one completely.
            File.WriteAllBytes(filePath, xmlContent);

            return true;
         }
         catch
         {
            return false;
         }
      }

      /// <summary>Deserializes from xml file</summary>
      public static WorkloadAnalysis Deserialize(string filePath)
      {
         // Any failure returns null: a missing file, malformed XML, a schema validation error, or
         // content the serializer can't map.
         try
         {
            var s = new XmlSerializer(typeof(WorkloadAnalysis));

            var xmlSettings = new XmlReaderSettings
            {
               ValidationType = ValidationType.Schema
            };

            // No schema set is supplied here, so schemas come only from the document itself,
            // either inline or through schemaLocation hints.
            xmlSettings.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema;
            xmlSettings.ValidationFlags |= XmlSchemaValidationFlags.ProcessSchemaLocation;
            xmlSettings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;

            using (var reader = XmlReader.Create(filePath, xmlSettings))
            {
               return (WorkloadAnalysis)s.Deserialize(reader);
            }
         }
         catch
         {
            return null;
         }
      }
   }

   /// <summary>
   /// A structure defining system analysis information
   /// </summary>
   public struct WorkloadAnalysisInfo
   {
      /// <summary>Gets or sets duration in milliseconds</summary>
      public uint Duration { get; set; }
      /// <summary>Gets or sets start time - UTC</summary>
      public DateTime StartTime { get; set; }
      /// <summary>Gets or sets end time - UTC</summary>
      public DateTime EndTime { get; set; }
      /// <summary>
      /// Parameterized constructor
      /// </summary>
      /// <param name="duration">Duration in milliseconds</param>
      /// <param name="startTime">Start time - UTC</param>
      /// <param name="endTime">End time - UTC</param>
      public WorkloadAnalysisInfo(uint duration, DateTime startTime, DateTime endTime)
      {
         Duration = duration;
         StartTime = startTime;
         EndTime = endTime;
      }
   }

   /// <summary>XmlWorkload series class</summary>
   [Serializable]
   public class WorkloadSeries
   {
      /// <summary>Gets or sets series type</summary>
      [XmlAttribute]
      public SeriesType Type { get; set; }
      /// <summary>Gets or sets series of values</summary>
      [XmlElement("Utilizations")]
      public List<UtilizationData> Utilizations { get; set; } = new List<UtilizationData>();
      /// <summary>Gets or sets top processes</summary>
      [XmlElement("TopProcesses")]
      public List<TopProcessData> TopProcesses { get; set; } = new List<TopProcessData>();
   }
}
