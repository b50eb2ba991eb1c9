// Stand-in for the vendor SDK namespace PowersoftSDK.PackageManager, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;

namespace PowersoftSDK.PackageManager;

public interface IInstallAction { }

public class PackageManager
{
    private static PackageManager m_instance;
    public static PackageManager Instance => m_instance ??= new PackageManager();
}

public class InstallActionManager
{
    private static InstallActionManager m_instance;
    private readonly List<Type> m_actions = new();
    public static InstallActionManager Instance => m_instance ??= new InstallActionManager();
    public IReadOnlyList<Type> Actions => m_actions;
    public void RegisterAction<T>() where T : IInstallAction, new() { lock (m_actions) if (!m_actions.Contains(typeof(T))) m_actions.Add(typeof(T)); }
}
