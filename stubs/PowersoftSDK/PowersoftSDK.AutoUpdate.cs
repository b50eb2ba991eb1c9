// Stand-in for the vendor SDK namespace PowersoftSDK.AutoUpdate, which can't be had: the update server is not reached, only the members this project calls.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Caliburn.Micro;
using LogManager = PowersoftSDK.Diagnostics.Logging.LogManager;
using PowersoftSDK.AutoUpdate.Event;
using PowersoftSDK.AutoUpdate.Interfaces;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Interfaces;
using PowersoftSDK.Versioning;

namespace PowersoftSDK.AutoUpdate;

public class VersionDetails : IVersionDetails
{
    public string Version { get; set; }
    public string FileUri { get; set; }
    public string Description { get; set; }
}

public class AutoUpdater : IAutoUpdater
{
    public AutoUpdater(IAutoUpdaterFeedManager feedManager, IAutoUpdaterDownloadManager downloadManager) { FeedManager = feedManager; DownloadManager = downloadManager; }
    public IAutoUpdaterFeedManager FeedManager { get; }
    public IAutoUpdaterDownloadManager DownloadManager { get; }
}

public abstract class AutoUpdaterFeedManager : IAutoUpdaterFeedManager
{
    public event CheckCompletedEventHandler CheckCompleted;

    protected abstract bool SupportsPublicBeta { get; }
    protected abstract string GetAlphaFeedUrlFormat();
    protected abstract string GetBetaFeedUrlFormat();
    protected abstract string GetRcFeedUrlFormat();
    protected abstract string GetOfficialFeedUrlFormat();
    protected abstract string GetPublicBetaFeedUrlFormat();
    protected abstract string GetLastSkippedVersionFile();

    public string GetFeedUrl()
    {
        var format = VersionHandler.Type switch
        {
            VersionType.Alpha => GetAlphaFeedUrlFormat(),
            VersionType.Ripple => GetBetaFeedUrlFormat(),
            VersionType.RC => GetRcFeedUrlFormat(),
            _ => GetOfficialFeedUrlFormat(),
        };
        var version = IoC.Get<IApplicationInfo>().Version;
        format = format.Replace("{platform}", Environment.Is64BitProcess ? "x64" : "x86");
        for (var fields = 1; fields <= 4; fields++) format = format.Replace($"{{version:{fields}}}", version.ToString(fields));
        return format;
    }

    /// <summary>
    /// Unlike the SDK's feed manager, which reads the update feed from the server, this stub never
    /// contacts one. On a worker thread it logs the feed URL, then raises CheckCompleted with
    /// Success and IsLastVersionNew false, no last version and an empty version list, whatever the
    /// value of force.
    /// </summary>
    public Task CheckUpdateAsync(bool force) => Task.Run(() =>
    {
        LogManager.WriteInformation($"Update feed {GetFeedUrl()} not reached: no update server here");
        CheckCompleted?.Invoke(this, new CheckCompletedEventArgs(false, false, null, null));
    });
}

public class AutoUpdaterDownloadManager : IAutoUpdaterDownloadManager
{
    public event DownloadProgressEventHandler DownloadProgress;
    public event DownloadCompletedEventHandler DownloadCompleted;

    public async Task DoDownloadAsync(IVersionDetails version)
    {
        var path = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(version.FileUri).LocalPath));
        try
        {
            using (var client = new WebClient())
            {
                client.DownloadProgressChanged += (s, e) => DownloadProgress?.Invoke(this, new DownloadProgressEventArgs(e.ProgressPercentage));
                await client.DownloadFileTaskAsync(new Uri(version.FileUri), path);
            }
            DownloadCompleted?.Invoke(this, new DownloadCompletedEventArgs(true, path));
        }
        catch (Exception e) when (e is WebException || e is IOException)
        {
            LogManager.WriteError($"Download of {version.FileUri} failed: {e.Message}");
            DownloadCompleted?.Invoke(this, new DownloadCompletedEventArgs(false, null));
        }
    }
}
