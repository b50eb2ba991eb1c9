// Stand-in for the vendor SDK namespace PowersoftSDK.Globalization, which can't be had: only the members this project calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Threading;
using PowersoftSDK.Globalization.Interfaces;

namespace PowersoftSDK.Globalization;

public class LocalizationSource
{
    public LocalizationSource(string assemblyName, string baseName) { AssemblyName = assemblyName; BaseName = baseName; }
    public string AssemblyName { get; }
    public string BaseName { get; }
}

public class TextKey
{
    public TextKey(LocalizationSource localizationSource, string key) { LocalizationSource = localizationSource; Key = key; }
    public LocalizationSource LocalizationSource { get; }
    public string Key { get; }
}

public enum MeasureSystem { International }

public static class LocalizationManager
{
    private static readonly ConcurrentDictionary<(string, string), ResourceManager> m_managers = new();

    public static T GetResource<T>(LocalizationSource source, string key, CultureInfo culture = null)
    {
        var manager = m_managers.GetOrAdd((source.AssemblyName, source.BaseName), k =>
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == k.Item1);
            var name = assembly?.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + k.Item2 + ".resources", StringComparison.Ordinal));
            return name == null ? null : new ResourceManager(name.Substring(0, name.Length - ".resources".Length), assembly);
        });
        var value = manager?.GetObject(key, culture ?? CultureInfo.CurrentUICulture);
        if (value is T result) return result;
        return typeof(T) == typeof(string) ? (T)(object)key : default;
    }
}

public static class LocalizationExtensions
{
    public static IEnumerable<CultureInfo> GetAvailableLocalizationCultures(this Assembly assembly, SearchOption searchOption)
    {
        var directory = Path.GetDirectoryName(assembly.Location);
        var satellite = assembly.GetName().Name + ".resources.dll";
        foreach (var file in string.IsNullOrEmpty(directory) ? new string[0] : Directory.GetFiles(directory, satellite, searchOption))
        {
            CultureInfo culture = null;
            try { culture = CultureInfo.GetCultureInfo(Path.GetFileName(Path.GetDirectoryName(file))); } catch (CultureNotFoundException) { }
            if (culture != null) yield return culture;
        }
    }

    public static void SyncWithCultureHost(this Dispatcher dispatcher, ICultureHost cultureHost)
    {
        void Apply() => dispatcher.Invoke(() => Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = cultureHost.Culture);
        Apply();
        cultureHost.CultureChanged += (s, e) => Apply();
    }
}
