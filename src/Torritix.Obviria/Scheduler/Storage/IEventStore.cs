using System;
using System.Collections.Generic;

namespace Torritix.Obviria.Scheduler.Storage
{
    /// <summary>
    /// This interface define the rules for internal storage component IEventStore.
    /// IEvenStore will create and load data from an external storage and
    /// Trigger notification (event) whevener there's a change in the save data.
    /// </summary>
    interface IEventStore : IDisposable
    {
        /// <summary>
        /// Notify Scheduler whevener any of changes happen in saved event from external storage.
        /// </summary>
        event DataChangedEventHandler DataChanged;

        /// <summary>
        /// Save a list of <c>IScheduledEvent</c> to external storage.
        /// </summary>
        /// <param name="listToSave">list <c>IScheduledEvent</c> to be saved</param>
        void Save(List<IScheduledEvent> listToSave);

        /// <summary>
        /// Load from an external storage.
        /// </summary>
        /// <returns>List of <c>IScheduledEvent</c></returns>
        List<IScheduledEvent> LoadOrCreate();
    }
}
