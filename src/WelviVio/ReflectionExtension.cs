using System;
using System.Reflection;

namespace WelviVio
{
    /// <summary>
    /// Reflection shorthands used by the binding and registration code.
    /// </summary>
    public static class ReflectionExtension
    {
        /// <summary>
        /// The method's attribute of type T (inherited ones included), or null.
        /// </summary>
        public static T GetAttribute<T>(this MethodInfo method) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(method, typeof(T), true);
        }

        public static bool HasAttribute<T>(this Type type) where T : Attribute
        {
            return Attribute.IsDefined(type, typeof(T), true);
        }

        /// <summary>
        /// True when the value can be stored in a variable of this type as it is: an instance of it,
        /// or null for a reference type.
        /// </summary>
        public static bool IsAssignable(this Type type, object value)
        {
            if (value == null)
            {
                return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            }
            return type.IsInstanceOfType(value);
        }
    }
}
