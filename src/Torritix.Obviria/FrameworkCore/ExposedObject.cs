using System;
using System.Dynamic;
using System.Reflection;


namespace Torritix.Obviria.FrameworkCore
{
    /// <summary>
    ///     Gives dynamic access to the non-public fields and properties of an object.
    /// </summary>
    public sealed class ExposedObject : DynamicObject
    {

        const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;

        readonly object _Object;

        ExposedObject(object obj)
        {

            _Object = obj;

        }

        public static dynamic From(object obj)
        {

            return new ExposedObject(obj ?? throw new ArgumentNullException(nameof(obj)));

        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {

            for (Type type = _Object.GetType(); type != null; type = type.BaseType)
            {

                PropertyInfo property = type.GetProperty(binder.Name, MemberFlags | BindingFlags.DeclaredOnly);

                if (property != null)
                {

                    result = property.GetValue(_Object);

                    return true;

                }

                FieldInfo field = type.GetField(binder.Name, MemberFlags | BindingFlags.DeclaredOnly);

                if (field != null)
                {

                    result = field.GetValue(_Object);

                    return true;

                }

            }

            result = null;

            return false;

        }

    }

}
