using System;
using System.Linq.Expressions;
using System.Reflection;


namespace Torritix.Obviria.FrameworkCore.Reflection
{
    /// <summary>
    ///     Reads an instance property through a compiled getter.
    /// </summary>
    public sealed class InstancePropertyAccessor
    {

        readonly Func<object, object> _Getter;

        public string Name { get; }

        public InstancePropertyAccessor(PropertyInfo property)
        {

            ParameterExpression instance = Expression.Parameter(typeof(object));

            Name = property.Name;
            _Getter = Expression.Lambda<Func<object, object>>(Expression.Convert(Expression.Property(Expression.Convert(instance, property.DeclaringType), property), typeof(object)), instance).Compile();

        }

        public object GetValue(object instance)
        {

            return _Getter(instance);

        }

    }

}
