// Part of the stand-in for WMI (System.Management): events that a run drops in, as XML files in the event folder
// (Wmi/Events beside System.Management.dll, or the folder that the environment variable WMI_EVENTS names), one event
// per file: <Instance Class="Win32_PowerManagementEvent" [Namespace="root\cimv2"]><Property Name="EventType"
// Type="uint16">10</Property></Instance>. Each watcher started delivers the files that appear after its start.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace System.Management
{
    internal static class EventFolder
    {
        internal static string FolderPath => Environment.GetEnvironmentVariable("WMI_EVENTS") ?? Path.Combine(Repository.Folder, "Events");

        /// <summary>
        ///     Takes the files there now, and gives a poll that answers the events of the files dropped since the last poll.
        /// </summary>
        internal static Func<IEnumerable<ManagementBaseObject>> CreatePoll()
        {
            string folder = FolderPath;
            Directory.CreateDirectory(folder);
            var seen = new HashSet<string>(Directory.GetFiles(folder, "*.xml"));
            return () =>
            {
                var files = Directory.GetFiles(folder, "*.xml").OrderBy(f => f).ToList();
                seen.IntersectWith(files);
                var events = new List<ManagementBaseObject>();
                foreach (string file in files.Where(f => !seen.Contains(f)))
                {
                    try
                    {
                        XElement instance = XDocument.Load(file).Root;
                        events.Add(Repository.ReadEvent(instance, ManagementScope.Normalize((string)instance.Attribute("Namespace") ?? "")));
                        seen.Add(file);
                    }
                    catch (Exception ex) when (ex is IOException || ex is XmlException)
                    {
                        // Still being written: read at the next poll.
                    }
                }

                return events;
            };
        }
    }
}
