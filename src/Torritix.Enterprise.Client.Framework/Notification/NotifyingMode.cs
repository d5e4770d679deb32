/*
 * A small class family that states how a plugin wants to be notified: all events, all but listed
 * ids, or only listed ids. These mirror EventManager's three Register methods. NotifyingMode has
 * only a protected constructor, so instances come from derived classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torritix.Enterprise.Client.Framework.Notification
{
    public enum NotifyingActivationMode
    {
        Undefined = 0,
        Ignore,
        Activate,
    }

    public class NotifyingMode
    {
        protected NotifyingMode()
        {
        }
    }

    public sealed class NotifyAlways : NotifyingMode
    {
        public NotifyAlways() : base()
        {
        }
    }

    public sealed class NotifyExcluding : NotifyingMode
    {
        public IEnumerable<Guid> EventIdList { get; }

        /// <summary>
        /// The cast picks the IEnumerable constructor instead of this params one, avoiding a call
        /// to itself.
        /// </summary>
        public NotifyExcluding(params Guid[] eventIdArray) : this((IEnumerable<Guid>)eventIdArray)
        {
        }

        public NotifyExcluding(IEnumerable<Guid> eventIdList) : base()
        {
            // Stores the given sequence as is, so later changes to a list passed in show through
            // EventIdList.
            EventIdList = eventIdList;
        }

        /// <summary>
        /// A lone Guid argument binds here rather than to the params overload; it becomes a
        /// one-element sequence.
        /// </summary>
        public NotifyExcluding(Guid eventId) : base()
        {
            EventIdList = Enumerable.Repeat(eventId, 1);
        }
    }

    public sealed class NotifyIncluding : NotifyingMode
    {
        public IEnumerable<Guid> EventIdList { get; }

        public NotifyIncluding(params Guid[] eventIdArray) : this((IEnumerable<Guid>)eventIdArray)
        {
        }

        public NotifyIncluding(IEnumerable<Guid> eventIdList) : base()
        {
            EventIdList = eventIdList;
        }

        public NotifyIncluding(Guid eventId) : base()
        {
            EventIdList = Enumerable.Repeat(eventId, 1);
        }
    }
}
