/*
 * Extension methods on System.Type that each return the same-named Type property, so TinyIoC code
 * written in method-call form, such as type.IsClass(), compiles against System.Type directly.
 * Every method is a plain pass-through with no added logic or checks.
 */
using System.Reflection;

namespace TinyIoC
{
    internal static class ReverseTypeExtender
    {
        public static bool IsClass(this System.Type type)
        {
            return type.IsClass;
        }

        public static bool IsAbstract(this System.Type type)
        {
            return type.IsAbstract;
        }

        public static bool IsInterface(this System.Type type)
        {
            return type.IsInterface;
        }

        public static bool IsPrimitive(this System.Type type)
        {
            return type.IsPrimitive;
        }

        public static bool IsValueType(this System.Type type)
        {
            return type.IsValueType;
        }

        public static bool IsGenericType(this System.Type type)
        {
            return type.IsGenericType;
        }

        public static bool IsGenericParameter(this System.Type type)
        {
            return type.IsGenericParameter;
        }

        public static bool IsGenericTypeDefinition(this System.Type type)
        {
            return type.IsGenericTypeDefinition;
        }

        /// <summary>
        /// Null for object and for interfaces, as with the property.
        /// </summary>
        public static System.Type BaseType(this System.Type type)
        {
            return type.BaseType;
        }

        public static Assembly Assembly(this System.Type type)
        {
            return type.Assembly;
        }
    }
}
