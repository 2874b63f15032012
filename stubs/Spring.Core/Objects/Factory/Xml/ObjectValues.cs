// Stand-in for Spring.Core (Spring.NET), which no registry serves: type names and value conversion of object definitions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Spring.Objects.Factory.Xml
{
    internal static class ObjectValues
    {
        /// <summary>
        /// The items of a &lt;list&gt;, converted when the target type is known.
        /// </summary>
        internal sealed class ListValue : List<object>
        {
        }

        /// <summary>
        /// Resolves "Full.Type.Name, AssemblyName": through Type.GetType, then the named assembly,
        /// then any loaded assembly that has a type of that full name.
        /// </summary>
        public static Type ResolveType(string name)
        {
            // Only names that Type.GetType or Assembly.GetType accept are found, so Spring.NET's
            // type aliases such as int or string, and its angle-bracket generic names, end in
            // TypeLoadException here.
            Type type = string.IsNullOrEmpty(name) ? Fail(name) : Type.GetType(name, false);
            if (type != null)
            {
                return type;
            }

            int comma = name.IndexOf(',', name.LastIndexOf(']') + 1);
            string typeName = (comma < 0 ? name : name.Substring(0, comma)).Trim();
            if (comma >= 0)
            {
                try
                {
                    type = Assembly.Load(name.Substring(comma + 1).Trim()).GetType(typeName, false);
                }
                catch (Exception ex) when (ex is System.IO.IOException || ex is BadImageFormatException || ex is ArgumentException)
                {
                }
            }

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = type ?? assembly.GetType(typeName, false);
            }

            return type ?? Fail(name);
        }

        private static Type Fail(string name)
        {
            throw new TypeLoadException("Could not load type '" + name + "'.");
        }

        /// <summary>
        /// Converts a resolved value to the target type: strings by the type's parsing rules,
        /// lists to arrays, List&lt;T&gt; or the target collection class, objects when assignable.
        /// </summary>
        public static bool TryConvert(object value, Type target, out object result)
        {
            result = null;
            Type underlying = Nullable.GetUnderlyingType(target);
            if (value == null)
            {
                return !target.IsValueType || underlying != null;
            }

            if (target.IsInstanceOfType(value) && !(value is ListValue))
            {
                result = value;
                return true;
            }

            try
            {
                if (value is ListValue)
                {
                    return TryConvertList((ListValue)value, target, out result);
                }

                string text = value as string;
                if (text == null)
                {
                    return false;
                }

                target = underlying ?? target;
                if (target == typeof(Type))
                {
                    result = ResolveType(text);
                }
                else if (target.IsEnum)
                {
                    result = Enum.Parse(target, text, true);
                }
                else if (target == typeof(TimeSpan))
                {
                    result = TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                }
                else if (typeof(IConvertible).IsAssignableFrom(target))
                {
                    result = Convert.ChangeType(text.Trim(), target, CultureInfo.InvariantCulture);
                }
                else
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(target);
                    if (!converter.CanConvertFrom(typeof(string)))
                    {
                        return false;
                    }

                    result = converter.ConvertFromInvariantString(text);
                }

                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException || ex is InvalidCastException || ex is NotSupportedException || ex is TypeLoadException)
            {
                result = null;
                return false;
            }
        }

        private static bool TryConvertList(ListValue list, Type target, out object result)
        {
            result = null;
            Type enumerable = target.IsGenericType && target.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? target
                : target.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            Type elementType = target.IsArray ? target.GetElementType() : enumerable != null ? enumerable.GetGenericArguments()[0] : typeof(object);

            IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            foreach (object item in list)
            {
                object converted;
                if (!TryConvert(item, elementType, out converted))
                {
                    return false;
                }

                items.Add(converted);
            }

            if (target.IsArray)
            {
                Array array = Array.CreateInstance(elementType, items.Count);
                items.CopyTo(array, 0);
                result = array;
            }
            else if (target.IsAssignableFrom(items.GetType()))
            {
                result = items;
            }
            else if (typeof(IList).IsAssignableFrom(target) && !target.IsAbstract && target.GetConstructor(Type.EmptyTypes) != null)
            {
                IList collection = (IList)Activator.CreateInstance(target);
                foreach (object item in items)
                {
                    collection.Add(item);
                }

                result = collection;
            }

            return result != null;
        }

        public static string Describe(object value)
        {
            return value == null ? "null" : value is string ? "'" + value + "'" : value is ListValue ? "<list>" : "of type " + value.GetType().FullName;
        }
    }
}
