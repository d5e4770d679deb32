/*
 * Wraps an agent so typed values can be stored and read through the agent's dynamic value store.
 * Each value's key is the name of an AgentProperty member, such as "Scheduler".
 */
using System;
using Torritix.Client.Framework.Agent;

namespace Torritix.Enterprise.Client.Framework.Extension
{
    internal struct AgentEx
    {
        private readonly IAgent _Agent;

        public AgentEx(IAgent agent)
        {
            _Agent = agent ?? throw new ArgumentNullException("agent");
        }

        public override int GetHashCode()
        {
            return _Agent.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is AgentEx)
            {
                AgentEx that = (AgentEx)obj;
                // Two wrappers are equal only when they hold the same agent reference.
                return _Agent == that._Agent;
            }
            return false;
        }

        public void SetProperty<T>(AgentProperty property, T value)
        {
            _Agent.DynamicValueSet(property.ToString(), value);
        }

        public T GetProperty<T>(AgentProperty property)
        {
            object value = _Agent.DynamicValueGet(property.ToString());
            // A missing value, or one of another type, yields default(T), so readers get null
            // rather than an exception.
            return value is T ? (T)value : default(T);
        }

        public override string ToString()
        {
            return _Agent.ToString();
        }
    }

    internal enum AgentProperty
    {
        EventManager,
        Scheduler,
    }
}
