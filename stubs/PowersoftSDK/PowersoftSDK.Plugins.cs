// Stand-in for the vendor SDK namespace PowersoftSDK.Plugins, which can't be had: plug-in discovery and lifecycle, only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PowersoftSDK.Entities;
using PowersoftSDK.Interfaces;
using PowersoftSDK.Network;

namespace PowersoftSDK.Plugins;

public interface IPluginHost
{
    IApplicationInfo Info { get; }
    string PluginsDirectory { get; }
}

public interface IEntityModelPluginHost { EntityModelManager ModelManager { get; } }

public interface IProtocolHandlerPluginHost { ProtocolManager ProtocolManager { get; } }

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class PluginInformationAttribute : Attribute
{
    public PluginInformationAttribute(string id, string name, Type baseType) { Id = new Guid(id); Name = name; BaseType = baseType; }
    public Guid Id { get; }
    public string Name { get; }
    public Type BaseType { get; }
    public string Signature { get; set; }
}

public class PluginConfiguration
{
    public PluginConfiguration(Version version) { Version = version; }
    public Version Version { get; }
}

public abstract class Plugin
{
    protected Plugin(IPluginHost host) { Host = host; }
    public IPluginHost Host { get; }
    public bool IsActive { get; private set; }

    public void Activate()
    {
        if (IsActive) return;
        OnConfigurationLoaded();
        IsActive = true;
        PluginManager.SetActive(this, true);
        OnActivate();
    }

    public void Deactivate()
    {
        if (!IsActive) return;
        IsActive = false;
        PluginManager.SetActive(this, false);
        OnDeactivate();
    }

    protected virtual void OnConfigurationLoaded() { }
    protected virtual void OnActivate() { }
    protected virtual void OnDeactivate() { }
}

public abstract class EntityModelPlugin : Plugin { protected EntityModelPlugin(IPluginHost host) : base(host) { } }
public abstract class CustomEntityModelPlugin : Plugin { protected CustomEntityModelPlugin(IPluginHost host) : base(host) { } }
public abstract class ProtocolHandlerPlugin : Plugin { protected ProtocolHandlerPlugin(IPluginHost host) : base(host) { } }
public abstract class FeaturePlugin : Plugin { protected FeaturePlugin(IPluginHost host) : base(host) { } }

public class PluginToken
{
    public PluginToken(Type type, PluginInformationAttribute information) { Type = type; Information = information; }
    public Type Type { get; }
    public PluginInformationAttribute Information { get; }
    public Type BaseType => Information.BaseType;

    public Plugin CreateInstance(IPluginHost host) =>
        (Plugin)Activator.CreateInstance(Type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { host }, null);
}

public static class PluginManager
{
    private static readonly List<Plugin> s_activePlugins = new();

    public static IEnumerable<Plugin> ActivePlugins { get { lock (s_activePlugins) return s_activePlugins.ToList(); } }

    internal static void SetActive(Plugin plugin, bool active)
    {
        lock (s_activePlugins)
        {
            s_activePlugins.Remove(plugin);
            if (active) s_activePlugins.Add(plugin);
        }
    }

    public static IEnumerable<PluginToken> FindPlugins<T>(string directory, out string[] errors)
    {
        var tokens = new List<PluginToken>();
        var failures = new List<string>();
        foreach (var file in Directory.Exists(directory) ? Directory.GetFiles(directory, "*.dll") : new string[0])
        {
            Type[] types;
            try { types = Assembly.LoadFrom(file).GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            catch (Exception e) when (e is BadImageFormatException || e is FileLoadException || e is FileNotFoundException) { failures.Add($"{file}: {e.Message}"); continue; }
            foreach (var type in types)
            {
                var information = type.GetCustomAttribute<PluginInformationAttribute>();
                if (information != null && !type.IsAbstract && typeof(T).IsAssignableFrom(information.BaseType) && information.BaseType.IsAssignableFrom(type))
                    tokens.Add(new PluginToken(type, information));
            }
        }
        errors = failures.ToArray();
        return tokens;
    }
}
