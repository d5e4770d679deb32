/*
 * Renders an object as text: its type name on the first line, then one line per public property in
 * the form "   Name: value". The abstract base owns the buffer and the line format. The generic
 * subclass supplies the property list for one exact type and reads it once per type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using Torritix.Obviria.FrameworkCore;
using Torritix.Obviria.FrameworkCore.Reflection;

namespace RalveZa.Contract
{
    internal abstract class PropertyBuilder
    {
        private const string INDENT = "   ";

        private readonly StringBuilder _Builder;

        protected PropertyBuilder()
        {
            _Builder = new StringBuilder();
        }

        /// <summary>
        /// Every call appends to the same buffer, so a second call on one instance returns both
        /// renderings joined together.
        /// </summary>
        public string ToString(object value)
        {
            _Builder.AppendLine(value.GetType().Name);
            AppendProperties(value);
            return _Builder.ToString();
        }

        protected void AppendProperty(string name, string value)
        {
            _Builder.Append(INDENT);
            _Builder.Append(name);
            _Builder.Append(": ");
            _Builder.AppendLine(value);
        }

        protected abstract void AppendProperties(object value);
    }

    internal sealed class PropertyBuilder<T> : PropertyBuilder
    {
        private static readonly List<InstancePropertyAccessor> _PropertyAccessorList;

        static PropertyBuilder()
        {
            // GetProperties with no flags returns public properties only.
            _PropertyAccessorList = typeof(T).GetProperties().Select(item => new InstancePropertyAccessor(item)).ToList();
        }

        protected override void AppendProperties(object value)
        {
            // Only the exact type T is accepted; an instance of a subclass is rejected.
            if (value.GetType() != typeof(T))
            {
                throw new ArgumentException($"Argument expected to be of type {typeof(T).FullName} instead of {value.GetType().FullName}", nameof(value));
            }

            foreach (InstancePropertyAccessor instancePropertyAccessor in _PropertyAccessorList)
            {
                // A null property value prints as "<null>".
                AppendProperty(instancePropertyAccessor.Name, instancePropertyAccessor.GetValue(value)?.ToString() ?? "<null>");
            }
        }
    }
}
