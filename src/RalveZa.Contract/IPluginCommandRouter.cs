using System;
using System.Collections.Generic;
using RalveZa.Contract.Notification;

namespace RalveZa.Contract
{
    /// <summary>
    /// Interface for plugin to request routing of a command to a plugin of the given contract 
    /// or to send notifications to other plugins.
    /// </summary>
    public interface IPluginCommandRouter
    {
        /// <summary>
        /// Returns a proxy that can be used to access a non-singleton plugin contract in 
        /// the currently active user scenario
        /// </summary>
        /// <typeparam name="T">Type of contract target</typeparam>
        /// <returns>Type of contract</returns>
        T Get<T>() where T : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing a given contract.
        /// </summary>
        /// <typeparam name="T">Type of contracts whose plugins to notify.</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void Notify<T>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <typeparam name="T3">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2, T3>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <typeparam name="T3">Type of contract to notify</typeparam>
        /// <typeparam name="T4">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2, T3, T4>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <typeparam name="T3">Type of contract to notify</typeparam>
        /// <typeparam name="T4">Type of contract to notify</typeparam>
        /// <typeparam name="T5">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2, T3, T4, T5>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <typeparam name="T3">Type of contract to notify</typeparam>
        /// <typeparam name="T4">Type of contract to notify</typeparam>
        /// <typeparam name="T5">Type of contract to notify</typeparam>
        /// <typeparam name="T6">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2, T3, T4, T5, T6>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <typeparam name="T3">Type of contract to notify</typeparam>
        /// <typeparam name="T4">Type of contract to notify</typeparam>
        /// <typeparam name="T5">Type of contract to notify</typeparam>
        /// <typeparam name="T6">Type of contract to notify</typeparam>
        /// <typeparam name="T7">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2, T3, T4, T5, T6, T7>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <typeparam name="T3">Type of contract to notify</typeparam>
        /// <typeparam name="T4">Type of contract to notify</typeparam>
        /// <typeparam name="T5">Type of contract to notify</typeparam>
        /// <typeparam name="T6">Type of contract to notify</typeparam>
        /// <typeparam name="T7">Type of contract to notify</typeparam>
        /// <typeparam name="T8">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <typeparam name="T3">Type of contract to notify</typeparam>
        /// <typeparam name="T4">Type of contract to notify</typeparam>
        /// <typeparam name="T5">Type of contract to notify</typeparam>
        /// <typeparam name="T6">Type of contract to notify</typeparam>
        /// <typeparam name="T7">Type of contract to notify</typeparam>
        /// <typeparam name="T8">Type of contract to notify</typeparam>
        /// <typeparam name="T9">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <typeparam name="T3">Type of contract to notify</typeparam>
        /// <typeparam name="T4">Type of contract to notify</typeparam>
        /// <typeparam name="T5">Type of contract to notify</typeparam>
        /// <typeparam name="T6">Type of contract to notify</typeparam>
        /// <typeparam name="T7">Type of contract to notify</typeparam>
        /// <typeparam name="T8">Type of contract to notify</typeparam>
        /// <typeparam name="T9">Type of contract to notify</typeparam>
        /// <typeparam name="T10">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract where T10 : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <typeparam name="T3">Type of contract to notify</typeparam>
        /// <typeparam name="T4">Type of contract to notify</typeparam>
        /// <typeparam name="T5">Type of contract to notify</typeparam>
        /// <typeparam name="T6">Type of contract to notify</typeparam>
        /// <typeparam name="T7">Type of contract to notify</typeparam>
        /// <typeparam name="T8">Type of contract to notify</typeparam>
        /// <typeparam name="T9">Type of contract to notify</typeparam>
        /// <typeparam name="T10">Type of contract to notify</typeparam>
        /// <typeparam name="T11">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract where T10 : IContract where T11 : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <typeparam name="T3">Type of contract to notify</typeparam>
        /// <typeparam name="T4">Type of contract to notify</typeparam>
        /// <typeparam name="T5">Type of contract to notify</typeparam>
        /// <typeparam name="T6">Type of contract to notify</typeparam>
        /// <typeparam name="T7">Type of contract to notify</typeparam>
        /// <typeparam name="T8">Type of contract to notify</typeparam>
        /// <typeparam name="T9">Type of contract to notify</typeparam>
        /// <typeparam name="T10">Type of contract to notify</typeparam>
        /// <typeparam name="T11">Type of contract to notify</typeparam>
        /// <typeparam name="T12">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract where T10 : IContract where T11 : IContract where T12 : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <typeparam name="T3">Type of contract to notify</typeparam>
        /// <typeparam name="T4">Type of contract to notify</typeparam>
        /// <typeparam name="T5">Type of contract to notify</typeparam>
        /// <typeparam name="T6">Type of contract to notify</typeparam>
        /// <typeparam name="T7">Type of contract to notify</typeparam>
        /// <typeparam name="T8">Type of contract to notify</typeparam>
        /// <typeparam name="T9">Type of contract to notify</typeparam>
        /// <typeparam name="T10">Type of contract to notify</typeparam>
        /// <typeparam name="T11">Type of contract to notify</typeparam>
        /// <typeparam name="T12">Type of contract to notify</typeparam>
        /// <typeparam name="T13">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract where T10 : IContract where T11 : IContract where T12 : IContract where T13 : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <typeparam name="T3">Type of contract to notify</typeparam>
        /// <typeparam name="T4">Type of contract to notify</typeparam>
        /// <typeparam name="T5">Type of contract to notify</typeparam>
        /// <typeparam name="T6">Type of contract to notify</typeparam>
        /// <typeparam name="T7">Type of contract to notify</typeparam>
        /// <typeparam name="T8">Type of contract to notify</typeparam>
        /// <typeparam name="T9">Type of contract to notify</typeparam>
        /// <typeparam name="T10">Type of contract to notify</typeparam>
        /// <typeparam name="T11">Type of contract to notify</typeparam>
        /// <typeparam name="T12">Type of contract to notify</typeparam>
        /// <typeparam name="T13">Type of contract to notify</typeparam>
        /// <typeparam name="T14">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract where T10 : IContract where T11 : IContract where T12 : IContract where T13 : IContract where T14 : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <typeparam name="T3">Type of contract to notify</typeparam>
        /// <typeparam name="T4">Type of contract to notify</typeparam>
        /// <typeparam name="T5">Type of contract to notify</typeparam>
        /// <typeparam name="T6">Type of contract to notify</typeparam>
        /// <typeparam name="T7">Type of contract to notify</typeparam>
        /// <typeparam name="T8">Type of contract to notify</typeparam>
        /// <typeparam name="T9">Type of contract to notify</typeparam>
        /// <typeparam name="T10">Type of contract to notify</typeparam>
        /// <typeparam name="T11">Type of contract to notify</typeparam>
        /// <typeparam name="T12">Type of contract to notify</typeparam>
        /// <typeparam name="T13">Type of contract to notify</typeparam>
        /// <typeparam name="T14">Type of contract to notify</typeparam>
        /// <typeparam name="T15">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract where T10 : IContract where T11 : IContract where T12 : IContract where T13 : IContract where T14 : IContract where T15 : IContract;

        /// <summary>
        /// Sends a notification to all plugins implementing 2 or more contracts.
        /// </summary>
        /// <typeparam name="T1">Type of contract to notify</typeparam>
        /// <typeparam name="T2">Type of contract to notify</typeparam>
        /// <typeparam name="T3">Type of contract to notify</typeparam>
        /// <typeparam name="T4">Type of contract to notify</typeparam>
        /// <typeparam name="T5">Type of contract to notify</typeparam>
        /// <typeparam name="T6">Type of contract to notify</typeparam>
        /// <typeparam name="T7">Type of contract to notify</typeparam>
        /// <typeparam name="T8">Type of contract to notify</typeparam>
        /// <typeparam name="T9">Type of contract to notify</typeparam>
        /// <typeparam name="T10">Type of contract to notify</typeparam>
        /// <typeparam name="T11">Type of contract to notify</typeparam>
        /// <typeparam name="T12">Type of contract to notify</typeparam>
        /// <typeparam name="T13">Type of contract to notify</typeparam>
        /// <typeparam name="T14">Type of contract to notify</typeparam>
        /// <typeparam name="T15">Type of contract to notify</typeparam>
        /// <typeparam name="T16">Type of contract to notify</typeparam>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyGroup<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13, T14, T15, T16>(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args) where T1 : IContract where T2 : IContract where T3 : IContract where T4 : IContract where T5 : IContract where T6 : IContract where T7 : IContract where T8 : IContract where T9 : IContract where T10 : IContract where T11 : IContract where T12 : IContract where T13 : IContract where T14 : IContract where T15 : IContract where T16 : IContract;

        /// <summary>
        /// Sends a notification to all plugins.
        /// </summary>
        /// <param name="eventId">Id of the event being sent.</param>
        /// <param name="eventType">Description of the event being sent.</param>
        /// <param name="args">Arguments needed for plugin to understand the notification.</param>
        void NotifyAll(Guid eventId, string eventType, IReadOnlyList<NotificationArgument> args);
    }

}
