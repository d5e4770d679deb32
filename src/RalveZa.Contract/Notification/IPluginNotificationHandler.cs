using System;
using System.Collections.Generic;

namespace RalveZa.Contract.Notification
{
    /// <summary>
    /// Interface of notification receiver called by plugin loader to pass a notification to a plugin.
    /// Should only be implemented by PluginHelpers.
    /// </summary>
    public interface IPluginNotificationHandler
    {
        /// <summary>
        /// Receive a notification for the PluginCommandRouter
        /// </summary>
        /// <param name="eventId">Id of the event being received.</param>
        /// <param name="source">Name of the source of the notification.</param>
        /// <param name="eventType">Description of the event being received.</param>
        /// <param name="args">Arguments sent with the event.</param>
        void OnNotification(Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args);
    }

}
