// Stand-in for the vendor SDK namespace PowersoftSDK.UI.ViewModels.StatusBar, which can't be had: only the members this project calls.
using System;
using Caliburn.Micro;
using PowersoftSDK.UI.StatusBar;

namespace PowersoftSDK.UI.ViewModels.StatusBar;

public class StatusBarItemGroup
{
    public BindableCollection<IStatusBarItem> Items { get; } = new();
}

public class StatusBar : Screen, IStatusBar
{
    public StatusBar(Guid id) { Id = id; }
    public Guid Id { get; }
    public BindableCollection<StatusBarItemGroup> Groups { get; } = new();
}

public class DownloadStatusBarItem : PropertyChangedBase, IStatusBarItem
{
    private bool m_downloadInProgress, m_downloadSuccessfully;
    private int m_downloadPercentage;
    private string m_downloadMessage;

    public DownloadStatusBarItem(Guid id) { Id = id; }

    public Guid Id { get; }
    public event EventHandler OnDone;
    public bool DownloadInProgress { get => m_downloadInProgress; set { m_downloadInProgress = value; NotifyOfPropertyChange(() => DownloadInProgress); } }
    public bool DownloadSuccessfully { get => m_downloadSuccessfully; set { m_downloadSuccessfully = value; NotifyOfPropertyChange(() => DownloadSuccessfully); } }
    public int DownloadPercentage { get => m_downloadPercentage; set { m_downloadPercentage = value; NotifyOfPropertyChange(() => DownloadPercentage); } }
    public string DownloadMessage { get => m_downloadMessage; set { m_downloadMessage = value; NotifyOfPropertyChange(() => DownloadMessage); } }

    public void Complete()
    {
        DownloadInProgress = false;
        OnDone?.Invoke(this, EventArgs.Empty);
    }
}
