// Stand-in for the vendor SDK namespace PowersoftSDK.Windows.Skinning, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PowersoftSDK.Plugins;

namespace PowersoftSDK.Windows.Skinning;

public class Skin
{
    private readonly Uri[] m_sources;
    public Skin(string name, params Uri[] sources) { Name = name; m_sources = sources; }
    public string Name { get; }
    protected IEnumerable<ResourceDictionary> GetResources() => m_sources.Select(source => new ResourceDictionary { Source = source }).ToList();
}

public static class SkinManager
{
    public static IList<Skin> Skins { get; } = new List<Skin>();
}

public abstract class SkinPlugin : Plugin { protected SkinPlugin(IPluginHost host) : base(host) { } }
