// Stand-in for the vendor SDK namespace PowersoftSDK.AutoUpdate.Event, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using PowersoftSDK.AutoUpdate.Interfaces;

namespace PowersoftSDK.AutoUpdate.Event;

public delegate void CheckCompletedEventHandler(IAutoUpdaterFeedManager sender, CheckCompletedEventArgs e);
public delegate void DownloadProgressEventHandler(IAutoUpdaterDownloadManager sender, DownloadProgressEventArgs e);
public delegate void DownloadCompletedEventHandler(IAutoUpdaterDownloadManager sender, DownloadCompletedEventArgs e);

public class CheckCompletedEventArgs : EventArgs
{
    public CheckCompletedEventArgs(bool success, bool isLastVersionNew, IVersionDetails lastVersion, IEnumerable<IVersionDetails> versionsAvailable)
    {
        Success = success; IsLastVersionNew = isLastVersionNew; LastVersion = lastVersion; VersionsAvailable = versionsAvailable?.ToList() ?? new List<IVersionDetails>();
    }
    public bool Success { get; }
    public bool IsLastVersionNew { get; }
    public IVersionDetails LastVersion { get; }
    public IReadOnlyList<IVersionDetails> VersionsAvailable { get; }
}

public class DownloadProgressEventArgs : EventArgs
{
    public DownloadProgressEventArgs(int percentage) { Percentage = percentage; }
    public int Percentage { get; }
}

public class DownloadCompletedEventArgs : EventArgs
{
    public DownloadCompletedEventArgs(bool success, string filePath) { Success = success; FilePath = filePath; }
    public bool Success { get; }
    public string FilePath { get; }
}
