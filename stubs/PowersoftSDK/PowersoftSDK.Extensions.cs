// Stand-in for the vendor SDK namespace PowersoftSDK.Extensions, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Caliburn.Micro;

namespace PowersoftSDK.Extensions;

public static class ExceptionExtensions
{
    public static string GetLogMessage(this Exception exception, string title = null)
    {
        var builder = new StringBuilder();
        if (!string.IsNullOrEmpty(title)) builder.AppendLine(title);
        for (var e = exception; e != null; e = e.InnerException) builder.AppendLine($"{e.GetType().FullName}: {e.Message}");
        return builder.Append(exception?.StackTrace).ToString().TrimEnd();
    }
}

public static class SequenceExtensions
{
    public static string ToSequenceString<T>(this IEnumerable<T> source, string prefix, string suffix, string separator, Func<T, string> format) =>
        prefix + string.Join(separator, source.Select(format)) + suffix;
    public static string ToHexString(this byte value) => value.ToString("X2");
    public static T[] ToSubArray<T>(this T[] array, int startIndex) => array.Skip(startIndex).ToArray();
    public static ReadOnlyCollection<T> AsReadOnly<T>(this Collection<T> collection) => new(collection);
    public static IEnumerable<T> FindUp<T>(this IChild child)
    {
        for (var parent = child.Parent; parent != null; parent = (parent as IChild)?.Parent)
            if (parent is T found) yield return found;
    }
}

public static class ArrayExtensions
{
    public static T[] GetCopy<T>(this T[] array) => (T[])array.Clone();
}

public static class DictionaryExtensions
{
    // Reads a value and converts it to T: the value itself, an enum from its name or number, or a convertible.
    public static bool TryGetValueAndConvert<T>(this IDictionary<string, object> dictionary, string key, out T value)
    {
        value = default;
        if (!dictionary.TryGetValue(key, out var raw) || raw == null) return false;
        try
        {
            if (raw is T typed) value = typed;
            else if (typeof(T).IsEnum) value = (T)(raw is string name ? Enum.Parse(typeof(T), name) : Enum.ToObject(typeof(T), raw));
            else value = (T)Convert.ChangeType(raw, typeof(T));
            return true;
        }
        catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is ArgumentException || ex is OverflowException)
        {
            return false;
        }
    }
}

public static class ComparableExtensions
{
    public static TimeSpan ClampMin(this TimeSpan value, TimeSpan min) => value < min ? min : value;
    public static int ClampMin(this int value, int min) => Math.Max(value, min);
}

public static class StringExtensions
{
    // A string hash in the old framework style that stays the same from run to run: persisted ids rest on it.
    public static int GetOldHashCode(this string text)
    {
        unchecked
        {
            int hash1 = (5381 << 16) + 5381;
            int hash2 = hash1;
            for (int i = 0; i < text.Length; i += 2)
            {
                hash1 = ((hash1 << 5) + hash1) ^ text[i];
                if (i + 1 < text.Length)
                    hash2 = ((hash2 << 5) + hash2) ^ text[i + 1];
            }
            return hash1 + hash2 * 1566083941;
        }
    }
}
