/*
 * Provides loosely typed, reflection-based access to public instance properties, lists and
 * key/value collections, so callers can read and write object graphs without compile-time types.
 * Property names are matched without regard to letter case, and nested writes resolve a dotted
 * path one property at a time. Writes pass through ConvertValue, which tries a fixed sequence of
 * conversions: direct assignment, string, enum, string collections, any-element collections,
 * ListOrT-named types, and finally Convert.ChangeType. TryConvertElement converts single
 * collection elements for those branches. List creation replaces generic interfaces with List<T>
 * and falls back to ArrayList when the requested type cannot be instantiated as an IList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Swag.Server;

public static class SwagReflection
{
    /// <summary>
    /// Tries each candidate name in order, and the first property found wins even if a later name
    /// would also match. For example, names ("Id", "Key") on an object with both properties returns
    /// Id. A null target or no match returns null, which callers cannot tell apart from a property
    /// whose value is null.
    /// </summary>
    public static object? GetPropertyValue(object target, params string[] names)
    {
        if (target == null)
        {
            return null;
        }

        var type = target.GetType();
        foreach (var name in names)
        {
            var prop = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (prop != null)
            {
                return prop.GetValue(target);
            }
        }
        return null;
    }

    /// <summary>
    /// Returns false rather than throwing when the property is missing or read-only. It also
    /// returns false when a non-null value cannot be converted. A null value is accepted: a
    /// reference-type property is set to null, and a value-type property is set to its default, so
    /// an int becomes 0.
    /// </summary>
    public static bool TrySetPropertyValue(object target, string name, object? value)
    {
        var prop = target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        if (prop == null || !prop.CanWrite)
        {
            return false;
        }

        var converted = ConvertValue(value, prop.PropertyType);
        if (converted == null && value != null)
        {
            return false;
        }

        prop.SetValue(target, converted);
        return true;
    }

    /// <summary>
    /// The path is split on dots with blanks trimmed and empty segments dropped, so "a. b..c"
    /// resolves as a, b, then sets c. Every segment but the last is read with GetPropertyValue. Any
    /// null along the way aborts with false, and no intermediate objects are created.
    /// </summary>
    public static bool TrySetNestedPropertyValue(object target, string path, object? value)
    {
        var segments = path.Split('.', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        if (segments.Length == 0)
        {
            return false;
        }

        var current = target;
        for (var i = 0; i < segments.Length - 1; i++)
        {
            current = GetPropertyValue(current, segments[i]);
            if (current == null)
            {
                return false;
            }
        }
        return TrySetPropertyValue(current, segments[^1], value);
    }

    public static IList? GetListProperty(object target, params string[] names)
    {
        return GetPropertyValue(target, names) as IList;
    }

    /// <summary>
    /// The copy is shallow: the same item references are added to a new list of the source's type
    /// or of targetType.
    /// </summary>
    public static IList CloneList(IList source, Type? targetType = null)
    {
        var listType = targetType ?? source.GetType();
        var result = CreateListInstance(listType);
        foreach (var item in source)
        {
            result.Add(item);
        }
        return result;
    }

    /// <summary>
    /// Generic interfaces such as IList&lt;T&gt; cannot be instantiated, so they are replaced by
    /// List&lt;T&gt; with the same element type.
    /// </summary>
    public static IList CreateListInstance(Type listType, IEnumerable? seed = null)
    {
        if (listType.IsInterface && listType.IsGenericType)
        {
            var elementType = listType.GetGenericArguments().FirstOrDefault() ?? typeof(object);
            var concreteType = typeof(List<>).MakeGenericType(elementType);
            var instance = (IList)Activator.CreateInstance(concreteType)!;
            if (seed != null)
            {
                foreach (var item in seed)
                {
                    instance.Add(item);
                }
            }
            return instance;
        }

        // Concrete IList types are built through their parameterless constructor. If the result is
        // not an IList, the code falls through to the ArrayList below.
        if (typeof(IList).IsAssignableFrom(listType))
        {
            if (Activator.CreateInstance(listType) is IList list)
            {
                if (seed != null)
                {
                    foreach (var item in seed)
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
        }

        var fallback = new ArrayList();
        if (seed != null)
        {
            foreach (var item in seed)
            {
                fallback.Add(item);
            }
        }
        return fallback;
    }

    /// <summary>
    /// This is a lazy iterator, so the null check and all enumeration run only when the caller
    /// starts iterating. Three strategies are tried in order: IDictionary entries, then items
    /// exposing Key/Value properties, then the object's own non-null public properties.
    /// </summary>
    public static IEnumerable<(string Key, object Value)> EnumerateDictionary(object source)
    {
        if (source == null)
        {
            yield break;
        }

        // Try IDictionary first
        if (source is IDictionary dictionary)
        {
            foreach (DictionaryEntry entry in dictionary)
            {
                if (entry.Key != null)
                {
                    // Keys are stringified. Entries with a null key are skipped, but null values
                    // are passed through.
                    yield return (entry.Key.ToString() ?? string.Empty, entry.Value!);
                }
            }
            yield break;
        }

        // Try enumerating KeyValuePairs
        if (source is IEnumerable enumerable && source.GetType() != typeof(string))
        {
            var found = false;

            foreach (var item in enumerable)
            {
                var keyObj = GetPropertyValue(item, "Key");
                var value = GetPropertyValue(item, "Value");
                var keyString = keyObj?.ToString();

                // Items whose key is null or stringifies to empty are skipped silently. Pairs are
                // yielded as they are found, before the loop knows whether any exist.
                if (!string.IsNullOrEmpty(keyString))
                {
                    found = true;
                    yield return (keyString!, value!);
                }
            }

            // If no item produced a key, control falls through to property reflection on the
            // collection itself. For a List<T> of plain values, that yields Count and Capacity,
            // and the indexer is skipped below.
            if (found)
            {
                yield break;
            }
        }

        // Fallback: reflect over public properties
        var type = source.GetType();
        var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
        foreach (var property in properties)
        {
            if (property.GetIndexParameters().Length > 0)
            {
                continue;
            }

            var value = property.GetValue(source);
            if (value != null)
            {
                yield return (property.Name, value);
            }
        }
    }

    private static object? ConvertValue(object? value, Type targetType)
    {
        if (value == null)
        {
            // A null value becomes the type's default, such as 0 for int, so value-type properties
            // can be cleared without failing.
            return targetType.IsValueType ? Activator.CreateInstance(targetType) : null;
        }

        var valueType = value.GetType();
        if (targetType.IsAssignableFrom(valueType))
        {
            return value;
        }

        if (targetType == typeof(string))
        {
            return value.ToString();
        }

        // Handle enums
        if (targetType.IsEnum && value is string enumString)
        {
            if (Enum.TryParse(targetType, enumString, true, out var enumValue))
            {
                return enumValue;
            }
        }

        // The string-array and HashSet<string> checks run before the general collection branch, so
        // string sequences are copied without per-element conversion.
        if (targetType.IsArray && targetType.GetElementType() == typeof(string))
        {
            if (value is IEnumerable<string> stringValue)
            {
                return stringValue.ToArray();
            }
        }

        if (targetType.IsGenericType
            && targetType.GetGenericTypeDefinition() == typeof(HashSet<>)
            && targetType.GetGenericArguments()[0] == typeof(string))
        {
            if (value is IEnumerable<string> stringValue)
            {
                return new HashSet<string>(stringValue);
            }
        }

        // Handle generic IEnumerable<T> for any T
        if (value is IEnumerable enumerableAny && value is not string)
        {
            // Check if target is an array
            if (targetType.IsArray)
            {
                var elementType = targetType.GetElementType();
                if (elementType != null)
                {
                    var items = new List<object?>();
                    foreach (var item in enumerableAny)
                    {
                        // Array elements that fail to convert, or that convert to null, are
                        // dropped, so the array can be shorter than the source. For example,
                        // ["1","x","3"] into int[] gives {1, 3}, because ChangeType throws on "x".
                        if (TryConvertElement(elementType, item, out var converted) && converted != null)
                        {
                            items.Add(converted);
                        }
                    }

                    var array = Array.CreateInstance(elementType, items.Count);
                    for (var i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i], i);
                    }
                    return array;
                }
            }

            // Check if target is a generic collection other than ListOrT
            if (targetType.IsGenericType && !targetType.Name.StartsWith("ListOrT", StringComparison.Ordinal))
            {
                var elementType = targetType.GetGenericArguments().FirstOrDefault();
                if (elementType != null)
                {
                    var concreteListType = targetType.IsInterface && targetType.IsGenericType
                        ? typeof(List<>).MakeGenericType(elementType)
                        : targetType;

                    var list = Activator.CreateInstance(concreteListType);
                    if (list != null)
                    {
                        // Add is found by name on the concrete type. Unlike the array branch, this
                        // branch keeps elements that convert to null.
                        var addMethod = list.GetType().GetMethod("Add");
                        if (addMethod != null)
                        {
                            foreach (var item in enumerableAny)
                            {
                                if (TryConvertElement(elementType, item, out var converted))
                                {
                                    addMethod.Invoke(list, new[] { converted });
                                }
                            }
                            return list;
                        }
                    }
                }
            }
        }

        // Handle ListOrT<T>
        if (targetType.IsGenericType && targetType.Name.StartsWith("ListOrT"))
        {
            var elementType = targetType.GetGenericArguments().FirstOrDefault() ?? typeof(object);

            // If value is IEnumerable, try to construct ListOrT from it
            if (value is IEnumerable enumerableValue && value is not string)
            {
                // Create the underlying List<T>
                var listType = typeof(List<>).MakeGenericType(elementType);
                var list = (IList)Activator.CreateInstance(listType)!;

                foreach (var item in enumerableValue)
                {
                    if (TryConvertElement(elementType, item, out var converted))
                    {
                        list.Add(converted);
                    }
                }

                // Find constructor that takes List<T> and T
                var constructor = targetType.GetConstructor(new[] { listType, elementType });
                if (constructor != null)
                {
                    var defaultTag = elementType.IsValueType
                        ? Activator.CreateInstance(elementType)
                        : null;
                    return constructor.Invoke(new object?[] { list, defaultTag });
                }
            }

            return null;
        }

        // This branch catches string collections that reached here without matching an earlier
        // case. It copies them into a list when the target is an IList, or otherwise returns the
        // source sequence as is.
        if (typeof(IEnumerable<string>).IsAssignableFrom(targetType))
        {
            if (value is IEnumerable<string> stringValue)
            {
                if (typeof(IList).IsAssignableFrom(targetType))
                {
                    var listType = (targetType.IsInterface && targetType.IsGenericType)
                        ? typeof(List<string>)
                        : targetType;
                    var list = (IList)Activator.CreateInstance(listType)!;
                    foreach (var item in stringValue)
                    {
                        list.Add(item);
                    }
                    return list;
                }

                return stringValue;
            }
        }

        // The final attempt covers IConvertible cases such as "42" to int. Any failure returns
        // null, which TrySetPropertyValue reports as false.
        try
        {
            return Convert.ChangeType(value, targetType);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Null is accepted only for reference element types. Enum elements accept a name in any letter
    /// case or an underlying numeric value, and other types rely on Convert.ChangeType.
    /// </summary>
    private static bool TryConvertElement(Type elementType, object? value, out object? converted)
    {
        if (value == null)
        {
            converted = null;
            return !elementType.IsValueType;
        }

        var valueType = value.GetType();
        if (elementType.IsAssignableFrom(valueType))
        {
            converted = value;
            return true;
        }

        // Handle string conversions
        if (elementType == typeof(string))
        {
            converted = value.ToString();
            return true;
        }

        // Handle enum conversions
        if (elementType.IsEnum)
        {
            if (value is string enumString && Enum.TryParse(elementType, enumString, true, out var enumValue))
            {
                converted = enumValue;
                return true;
            }
            try
            {
                converted = Enum.ToObject(elementType, value);
                return true;
            }
            catch
            {
                converted = null;
                return false;
            }
        }

        // Try basic conversion
        try
        {
            converted = Convert.ChangeType(value, elementType);
            return true;
        }
        catch
        {
            converted = null;
            return false;
        }
    }
}
