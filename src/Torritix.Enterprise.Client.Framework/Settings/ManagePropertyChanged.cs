/*
 * Base for settings classes that track edits: each SetValue stores the value and raises its
 * changed flag, even when the value is unchanged.
 */
using System;
using System.Linq.Expressions;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal class ManagePropertyChanged
    {
        protected ManagePropertyChanged() { }

        protected void SetValue<T>(out bool isChanged, out T property, T value)
        {
            property = value;
            isChanged = true;
        }

        protected void SetValue<T>(out bool isChanged, out T function, out Expression<T> expression, Expression<T> value) where T : Delegate
        {
            // Clears the cached delegate so derived getters recompile from the new expression.
            function = default(T);
            expression = value;
            isChanged = true;
        }
    }
}
