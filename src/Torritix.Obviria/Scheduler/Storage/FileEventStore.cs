using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;


namespace Torritix.Obviria.Scheduler.Storage
{
    /// <summary>
    ///     Keeps the registrations in an XML file, so that they survive a restart.
    /// </summary>
    internal sealed class FileEventStore : IEventStore
    {

        const string EVENTS = "Events";
        const string EVENT = "Event";

        readonly string _Path;

        public event DataChangedEventHandler DataChanged;

        public FileEventStore(string path)
        {

            _Path = path;

        }

        public void Save(List<IScheduledEvent> listToSave)
        {

            XElement root = new XElement(EVENTS, listToSave.Select(item => new XElement(EVENT,
                new XAttribute(nameof(item.AppID), item.AppID),
                new XAttribute(nameof(item.EventID), item.EventID.Translate().ToString()),
                new XAttribute(nameof(item.RecurrenceType), item.RecurrenceType),
                new XAttribute(nameof(item.TimeOfDay), item.TimeOfDay.ToString("c")),
                new XAttribute(nameof(item.CreatedTime), item.CreatedTime.ToString("o")),
                item.ExactTime.HasValue ? new XAttribute(nameof(item.ExactTime), item.ExactTime.Value.ToString("o")) : null,
                item.DayInterval.HasValue ? new XAttribute(nameof(item.DayInterval), item.DayInterval.Value) : null,
                item.Day.HasValue ? new XAttribute(nameof(item.Day), item.Day.Value) : null,
                item.DayOfWeek.HasValue ? new XAttribute(nameof(item.DayOfWeek), item.DayOfWeek.Value) : null,
                item.LastTriggeredTime.HasValue ? new XAttribute(nameof(item.LastTriggeredTime), item.LastTriggeredTime.Value.ToString("o")) : null)));

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_Path)));
            string temporaryPath = _Path + ".tmp";
            new XDocument(root).Save(temporaryPath);
            File.Copy(temporaryPath, _Path, true);
            File.Delete(temporaryPath);

            DataChanged?.Invoke(this, new DataChangedEventArgs(ChangeSource.Internal));

        }

        public List<IScheduledEvent> LoadOrCreate()
        {

            if (!File.Exists(_Path))
            {
                Save(new List<IScheduledEvent>());
            }

            return XDocument.Load(_Path).Root.Elements(EVENT).Select(Read).ToList();

        }

        public void Dispose()
        {

            DataChanged = null;

        }

        static IScheduledEvent Read(XElement element)
        {

            EventID eventID = default;
            eventID.Translate(BigInteger.Parse((string)element.Attribute(nameof(ScheduledEvent.EventID))));

            return new ScheduledEvent
            {
                AppID = (string)element.Attribute(nameof(ScheduledEvent.AppID)),
                EventID = eventID,
                RecurrenceType = (RecurrenceType)Enum.Parse(typeof(RecurrenceType), (string)element.Attribute(nameof(ScheduledEvent.RecurrenceType))),
                TimeOfDay = TimeSpan.ParseExact((string)element.Attribute(nameof(ScheduledEvent.TimeOfDay)), "c", CultureInfo.InvariantCulture),
                CreatedTime = ReadTime(element, nameof(ScheduledEvent.CreatedTime)).GetValueOrDefault(),
                ExactTime = ReadTime(element, nameof(ScheduledEvent.ExactTime)),
                DayInterval = (int?)element.Attribute(nameof(ScheduledEvent.DayInterval)),
                Day = (int?)element.Attribute(nameof(ScheduledEvent.Day)),
                DayOfWeek = element.Attribute(nameof(ScheduledEvent.DayOfWeek)) is XAttribute dayOfWeek
                    ? (DayOfWeek?)Enum.Parse(typeof(DayOfWeek), dayOfWeek.Value)
                    : null,
                LastTriggeredTime = ReadTime(element, nameof(ScheduledEvent.LastTriggeredTime)),
            };

        }

        static DateTime? ReadTime(XElement element, string name)
        {

            string text = (string)element.Attribute(name);

            return text == null ? (DateTime?)null : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

        }

    }

}
