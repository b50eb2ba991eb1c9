// Stand-in for the vendor SDK namespace PowersoftSDK.Interfaces, which can't be had: only the members this project calls.
using System;

namespace PowersoftSDK.Interfaces;

public interface IApplicationInfo
{
    string Name { get; }
    string CompanyName { get; }
    Version Version { get; }
    string VersionSuffix { get; }
    DateTime CopyrightStartDate { get; }
    DateTime CopyrightEndDate { get; }
    string AppDataDirectory { get; }
}

public interface IProvideProjectInfos
{
    string ProjectName { get; set; }
}

public interface IProvideProjectMode { }

public interface IProvideSystemMode { }
