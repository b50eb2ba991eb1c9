// Stand-in for the vendor SDK namespace PowersoftSDK.MVVM.BaseHostApplication, which can't be had: the plug-in host base, only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Interfaces;
using PowersoftSDK.Plugins;

namespace PowersoftSDK.MVVM.BaseHostApplication;

public abstract class WithPlugins : IPluginHost
{
    private readonly List<Plugin> m_plugins = new();

    protected WithPlugins(IApplicationInfo info) { Info = info; }

    public IApplicationInfo Info { get; }
    public string PluginsDirectory => Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "Plugins");
    public IReadOnlyList<Plugin> Plugins => m_plugins;
    public bool IsStartupCompleted { get; private set; }

    public void Startup(string[] args)
    {
        LogAdditionalMachineInformation();
        InnerStartup(args);
    }

    protected virtual void InnerStartup(string[] args)
    {
        var tokens = PluginManager.FindPlugins<Plugin>(PluginsDirectory, out var errors).Where(IsPluginTypeSupported).ToList();
        foreach (var error in errors) LogManager.WriteWarning("Plug-in not loaded: " + error);
        foreach (var token in tokens)
        {
            var plugin = token.CreateInstance(this);
            m_plugins.Add(plugin);
            plugin.Activate();
            LogManager.WriteInformation($"Plug-in {token.Information.Name} ({token.Type.FullName}) activated");
        }
    }

    protected virtual bool IsPluginTypeSupported(PluginToken token) => true;

    protected virtual void LogAdditionalMachineInformation() =>
        LogManager.WriteInformation($"{Info.Name} {Info.Version} on {Environment.MachineName}, {Environment.OSVersion}, CLR {Environment.Version}");

    public void SignalStartupCompleted() => IsStartupCompleted = true;

    public virtual void Shutdown(int exitCode, bool isForceful) { }
}
