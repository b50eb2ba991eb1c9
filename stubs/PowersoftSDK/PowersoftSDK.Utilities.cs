// Stand-in for the vendor SDK namespace PowersoftSDK.Utilities, which can't be had: only the members this project calls.
using System;
using System.IO;
using PowersoftSDK.Interfaces;
using PowersoftSDK.Versioning;

namespace PowersoftSDK.Utilities;

public abstract class BaseApplicationInfo : IApplicationInfo
{
    private string m_appDataDirectory;

    protected BaseApplicationInfo(string name, string companyName)
    {
        Name = name;
        CompanyName = companyName;
        BasePath = AppDomain.CurrentDomain.BaseDirectory;
        var assembly = GetType().Assembly;
        Version = assembly.GetName().Version;
        CopyrightStartDate = CopyrightEndDate = File.GetLastWriteTime(assembly.Location);
        VersionHandler.Type = GetVersionType();
    }

    public string Name { get; }
    public string CompanyName { get; }
    public Version Version { get; }
    public string VersionSuffix => VersionHandler.Type == VersionType.Release ? string.Empty : VersionHandler.Type.ToString();
    public DateTime CopyrightStartDate { get; }
    public DateTime CopyrightEndDate { get; }
    public string AppDataDirectory => m_appDataDirectory ??= GetAppDataDirectory();
    protected string BasePath { get; }

    protected virtual string GetAppDataDirectory() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CompanyName, Name);
    protected virtual VersionType GetVersionType() => VersionType.Release;
}
