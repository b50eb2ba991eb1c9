// Stand-in for the vendor SDK namespace PowersoftSDK.AutoUpdate.Interfaces, which can't be had: only the members this project calls.
using System;
using System.Threading.Tasks;
using PowersoftSDK.AutoUpdate.Event;

namespace PowersoftSDK.AutoUpdate.Interfaces;

public interface IVersionDetails
{
    string Version { get; }
    string FileUri { get; }
    string Description { get; }
}

public interface IAutoUpdaterFeedManager
{
    event CheckCompletedEventHandler CheckCompleted;
    Task CheckUpdateAsync(bool force);
}

public interface IAutoUpdaterDownloadManager
{
    event DownloadProgressEventHandler DownloadProgress;
    event DownloadCompletedEventHandler DownloadCompleted;
    Task DoDownloadAsync(IVersionDetails version);
}

public interface IAutoUpdater
{
    IAutoUpdaterFeedManager FeedManager { get; }
    IAutoUpdaterDownloadManager DownloadManager { get; }
}

public static class VersionDetailsExtensions
{
    public static Version ToVersion(this IVersionDetails details) => System.Version.TryParse(details.Version, out var version) ? version : new Version();
}
