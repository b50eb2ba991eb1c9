/*
 * Main shell window model that handles the auto-update cycle, checks the Armonia installation at
 * startup and turns cloud sync events into a status text. The constructor subscribes to updater
 * feed and download events and to cloud sync and connection events, then starts an animated
 * "Syncing" text. For updates, OnViewLoaded starts the check, CheckCompleted asks the user and
 * starts the download, DownloadCompleted records the installer file, CanClose warns the user and
 * OnDeactivate launches the installer. The sync handlers and the background text loop share the
 * m_isSynching and m_indeterminateSynching flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using ArmoniaProManager.DataManager;
using PowersoftSDK.AutoUpdate.Event;
using PowersoftSDK.AutoUpdate.Interfaces;
using ArmoniaProManager.Localization;
using PowersoftSDK.Audio.Extensions.SpeakersLibrary;
using LogManager = PowersoftSDK.Diagnostics.Logging.LogManager;
using PowersoftSDK.Globalization;
using PowersoftSDK.MVVM.Windows;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.MVVM.Windows.MessageBoxes;
using PowersoftSDK.WebSDK.OAuth.Interfaces;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using Armonia.UI.Menu;
using ArmoniaProManager.Model;

namespace ArmoniaProManager.Shell
{
    /// <summary>
    /// Exported under both shell contracts, so imports of either type resolve to this class.
    /// </summary>
    [Export(typeof(PowersoftSDK.UI.Shell.IShell))]
    [Export(typeof(PowersoftSDK.UI.ViewModels.Shell.Shell))]
    public class ViewModel : PowersoftSDK.UI.ViewModels.Shell.Shell
    {
        private readonly Host m_Host;

        #region FIELDS

        private readonly PowersoftSDK.AutoUpdate.Interfaces.IAutoUpdater m_autoUpdater;
        /// <summary>
        /// Set only after a successful download; together with a non-empty m_autoUpdateFile it
        /// triggers the close-time notice and the installer launch.
        /// </summary>
        private bool m_doAutoUpdate;
        /// <summary>
        /// True from the moment the user accepts an update until the download completes, so that
        /// CanClose asks before exiting during a download.
        /// </summary>
        private bool m_UpdateDownloadInProgress;
        private string m_autoUpdateFile;

        private bool m_isSynching;
        /// <summary>
        /// Loop condition of the background text animation; clearing it ends the loop after at most
        /// one more 500 ms sleep.
        /// </summary>
        private bool m_indeterminateSynching;
        private string m_operationDescription;
        #endregion

        #region CONSTRUCTORS

        [ImportingConstructor]
        public ViewModel(Host host, IMenu menu, PowersoftSDK.UI.StatusBar.IStatusBar statusBar,
            PowersoftSDK.UI.Options.IOptionsPane optionsPane, PowersoftSDK.AutoUpdate.Interfaces.IAutoUpdater autoUpdater)
            : base(menu, statusBar, optionsPane)
        {
            m_Host = host;

            DisplayName = host.Info.Name;

            m_autoUpdater = autoUpdater;
            m_autoUpdater.FeedManager.CheckCompleted += m_autoUpdater_CheckCompleted;
            m_autoUpdater.DownloadManager.DownloadProgress += m_autoUpdater_DownloadProgress;
            m_autoUpdater.DownloadManager.DownloadCompleted += m_autoUpdater_DownloadCompleted;

            IoC.Get<ICloudDataManager>().OnSyncStarted += ViewModel_OnSyncStarted;
            IoC.Get<ICloudDataManagerEx>().OnSyncStep += ViewModel_OnSyncStep;
            IoC.Get<ICloudDataManager>().OnSyncCompleted += ViewModel_OnSyncCompleted;
            IoC.Get<IOfflineConnectionManager>().OnConnectionStatusChanged += ViewModel_OnConnectionStatusChanged;

            // Both flags start true and the animation starts at once, so the status shows a
            // syncing text until a sync step, completion or offline event arrives.
            m_isSynching = true;
            m_indeterminateSynching = true;

            indeterminateSynching();
            
            InitializeMenu();
        }

        /// <summary>
        /// Clears the in-progress flag and updates the status bar in every case; on failure it
        /// shows an error box and leaves any previously recorded installer untouched.
        /// </summary>
        private void m_autoUpdater_DownloadCompleted(IAutoUpdaterDownloadManager sender, DownloadCompletedEventArgs e)
        {
            m_UpdateDownloadInProgress = false;

            var statusVm = IoC.Get<StatusBar.DownloadStatus.ViewModel>();
            statusVm.DownloadInProgress = false;

            if (e.Success)
            {
                statusVm.DownloadSuccessfully = true;
                statusVm.DownloadMessage = LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, TextKeys.DownloadCompleted);

                // The stored path is only used at close, by CanClose for the notice and by
                // OnDeactivate to run it.
                m_autoUpdateFile = e.FilePath;
                m_doAutoUpdate = true;
            }
            else
            {
                var mbox = IoC.Get<ShowAdvancedMessageBox>();
                mbox(LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, TextKeys.DownloadFailed),
                    LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, TextKeys.DownloadFailedTitle),
                    AdvancedMessageBoxButton.OK, MessageBoxImage.Error, AdvancedMessageBoxResult.OK);
            }
        }

        /// <summary>
        /// Stops with statusVm.Complete when the check failed, no newer version exists, or the user
        /// answers anything but Yes; only then is the download started.
        /// </summary>
        private void m_autoUpdater_CheckCompleted(IAutoUpdaterFeedManager sender, CheckCompletedEventArgs e)
        {
            var statusVm = IoC.Get<StatusBar.DownloadStatus.ViewModel>();

            if (!e.Success)
            {
                statusVm.Complete();
                return;
            }

            if (!e.IsLastVersionNew)
            {
                statusVm.Complete();
                return;
            }

            var latestVersion = e.LastVersion;
            // The dialog text combines the latest version number with the descriptions of every
            // available version newer than the running one.
            var message = string.Format(LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, TextKeys.NewVersionAvailableDetailsFormat),
                latestVersion.Version,
                getUpdateDescription(e.VersionsAvailable));

            var mbox = IoC.Get<ShowAdvancedMessageBox>();
            var result = mbox(message,
                LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, TextKeys.NewVersionAvailableTitle),
                    AdvancedMessageBoxButton.YesNo, MessageBoxImage.Information, AdvancedMessageBoxResult.OK);

            if (result != AdvancedMessageBoxResult.Yes)
            {
                statusVm.Complete();
                return;
            }

            // Set before the download starts so that closing while it runs is confirmed.
            m_UpdateDownloadInProgress = true;
            //Start downloading :)
            IoC.Get<ShowLocalizedDownloadStatusMessage>().Invoke(true, false, 0, Localization.Helper.LocalizationSource, TextKeys.DownloadingFile, Path.GetFileName(latestVersion.FileUri));
            m_autoUpdater.DownloadManager.DoDownloadAsync(latestVersion);
        }

        #endregion
        
        #region VIRTUAL METHODS

        //AUTO UPDATE
        public override void CanClose(Action<bool> callback)
        {
            // Answering No vetoes the close through callback(false); any other answer falls
            // through to the normal close checks.
            if (m_UpdateDownloadInProgress)
            {
                var mBox = IoC.Get<ShowAdvancedMessageBox>();
                var res = mBox(LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, TextKeys.AutoUpdateAborting),
                       LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, TextKeys.ExitQuestion),
                       AdvancedMessageBoxButton.YesNo, MessageBoxImage.Question, AdvancedMessageBoxResult.No);
                if (res == AdvancedMessageBoxResult.No)
                {
                    callback.Invoke(false);
                    return;
                }
            }
            // Only informs the user; the installer itself is started later in OnDeactivate, and
            // only if the shell really closes.
            if (m_doAutoUpdate && !string.IsNullOrEmpty(m_autoUpdateFile))
            {
                var mBox = IoC.Get<ShowAdvancedMessageBox>();

                mBox(LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, TextKeys.AutoUpdateStarting),
                    "Update", AdvancedMessageBoxButton.OK, MessageBoxImage.Information, AdvancedMessageBoxResult.OK);
            }
            base.CanClose(callback);
        }

        protected override void OnDeactivate(bool close)
        {
            LogManager.WriteInformation("[Host] Shell ViewModel OnDeactivate called");

            m_Host.AudioSystem.CommunicationManager.Stop();

            // Iterates over an array copy of the entities taken before any removal.
            foreach (var remoteEntity in m_Host.AudioSystem.RemoteEntities.ToArray())
            {
                // True only for entities with a non-null Model reporting more than one entity; a
                // null Model gives false.
                bool unknownState = remoteEntity.Model is { EntitiesNumber: > 1 };
                m_Host.AudioSystem.CommunicationManager.RemoveRemoteEntity(remoteEntity.UniqueId, unknownState);
            }

            //RIAVVIO
            if (close && m_doAutoUpdate && !string.IsNullOrEmpty(m_autoUpdateFile))
            {
                var installer = new Process
                {
                    StartInfo =
                    {
                        FileName = m_autoUpdateFile
                    }
                };
                // Fixed switches passed to the downloaded installer as one string; the process is
                // started and not awaited, so deactivation continues straight away.
                var args = "/SP- /silent /noicons /MERGETASKS=\"!resetlayout\"";
                installer.StartInfo.Arguments = args;
                installer.StartInfo.RedirectStandardOutput = false;
                installer.Start();
            }

            base.OnDeactivate(close);
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Sorts newest first and adds each description plus CRLF until it reaches a version not
        /// newer than the running host. Host 1.2 with versions 1.1, 1.4, 1.3, 1.2 gives the 1.4 and
        /// 1.3 descriptions. Empty input gives an empty string.
        /// </summary>
        private string getUpdateDescription(IEnumerable<IVersionDetails> versions)
        {
            string toReturn = string.Empty;
            List<IVersionDetails> toCheck = versions.OrderByDescending(o => o.ToVersion()).ToList();
            for (int index = 0; index < toCheck.Count; index++)
            {
                var item = toCheck.ElementAt(index);
                if (m_Host.Info.Version >= item.ToVersion())
                    break;
                else
                    toReturn += toCheck.ElementAt(index).Description + "\r\n";
            }
            return toReturn;
        }

        /// <summary>
        /// Forwards the download percentage to the shared status bar view model.
        /// </summary>
        private void m_autoUpdater_DownloadProgress(IAutoUpdaterDownloadManager sender, DownloadProgressEventArgs e)
        {
            var downloadStatus = IoC.Get<StatusBar.DownloadStatus.ViewModel>();
            downloadStatus.DownloadPercentage = e.Percentage;
        }

        #endregion

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            // A missing installation, or one below the minimum version, shows an error whose
            // confirmation closes the shell, and nothing after it runs.
            if (!m_Host.IsArmoniaInstalled || string.IsNullOrEmpty(m_Host.ArmoniaPath))
            {
                ShowError(LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, "Error_ArmoniaNotInstalled"));
                return;
            }
            // CompareTo below zero means the installed version is older than the minimum, for
            // example 2.0 against 2.1.
            if (m_Host.ArmoniaVersion.CompareTo(m_Host.ArmoniaMinSupportedVersion) < 0)
            {
                ShowError(string.Format(LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, "Error_ArmoniaMinVersionFailure"), m_Host.ArmoniaVersion.ToString(), m_Host.ArmoniaMinSupportedVersion.ToString()));
                return;
            }

            // The plugin configuration is built with a default (null) Version; the config must be
            // set before Init.
            var speakersLibraryPaths = new PowersoftSDK.Audio.Extensions.SpeakersLibrary.ViewModels.Options.LibraryPathsOptionItem(new PowersoftSDK.Plugins.PluginConfiguration(default(Version)), SpeakersLibraryService.Instance);
            SpeakersLibraryService.Instance.SetPluginConfig(speakersLibraryPaths);
            SpeakersLibraryService.Instance.Init();

            // Only exceptions thrown synchronously by these two calls reach the catch; failures
            // inside the started task are not handled here.
            try
            {
                m_autoUpdater.FeedManager.CheckUpdateAsync(false);

                // Startup completion and the login check run off the UI thread, after the update
                // check has been started.
                Task.Factory.StartNew(() =>
                {
                    m_Host.SignalStartupCompleted();
                    checkPowersoftLogin();
                });
            }
            catch (Exception)
            {
                ShowError();
            }
        }

        /// <summary>
        /// The failure handler is attached only while Login is awaited and removed afterwards.
        /// </summary>
        private async void checkPowersoftLogin()
        {
            var loginManager = IoC.Get<ILoginManager>();
            loginManager.LoginFailed += loginManager_LoginFailed;
            await loginManager.Login(false, CancellationToken.None);
            loginManager.LoginFailed -= loginManager_LoginFailed;
        }

        /// <summary>
        /// Unsubscribes itself first so that the login window is requested once even if the event
        /// is raised again.
        /// </summary>
        private void loginManager_LoginFailed(object sender, EventArgs e)
        {
            IoC.Get<ILoginManager>().LoginFailed -= loginManager_LoginFailed;
            IoC.Get<Armonia.UI.Shell.IShell>().ShowPowersoftLoginWindow();
        }

        public Host Host
        {
            get { return m_Host; }
        }

        /// <summary>
        /// Ignores the given value and always uses AppInformation as the caption.
        /// </summary>
        public override void SetShellCaption(string value)
        {
            DisplayName = AppInformation;
        }

        /// <summary>
        /// Returns the host name, a space, the executing assembly's version and, if a suffix is
        /// set, a space and the suffix; an empty string while there is no host.
        /// </summary>
        public string AppInformation
        {
            get
            {
                if (m_Host == null)
                {
                    return string.Empty;
                }

                return m_Host.Info.Name + " " + Assembly.GetExecutingAssembly().GetName().Version +
                       (m_Host.Info.VersionSuffix != null ? " " + m_Host.Info.VersionSuffix : "");
            }
        }

        /// <summary>
        /// A null message falls back to the localized licence verification error; confirming the
        /// box closes the shell through onErrorConfirm.
        /// </summary>
        private void ShowError(string message = null)
        {
            message ??= LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource,
                "LICENCE_Error_CannotVerifyLicence");
            IoC.Get<IWindowManagerEx>().ShowMessageBox(this, message,
                LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, "COMMON_Error_Caption"),
                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, onErrorConfirm, null);
        }

        private void onErrorConfirm(object dialog)
        {
            TryClose();
        }

        /// <summary>
        /// Raises a change notice only when the value differs; it is also written from the
        /// background animation task.
        /// </summary>
        public string OperationDescription
        {
            get => m_operationDescription;
            set
            {
                if (m_operationDescription == value) return;
                m_operationDescription = value;
                NotifyOfPropertyChange(() => OperationDescription);
            }
        }

        /// <summary>
        /// Ignored while no sync is tracked, so the "Offline" text set after a lost connection
        /// stays until a new sync starts.
        /// </summary>
        private void ViewModel_OnSyncCompleted(object sender, EventArgs e)
        {
            if (!m_isSynching)
                return;

            m_isSynching = false;
            m_indeterminateSynching = false;

            OperationDescription = string.Empty;
        }

        /// <summary>
        /// Resets the text and restarts the animated loop for every new sync.
        /// </summary>
        private void ViewModel_OnSyncStarted(object sender, EventArgs e)
        {
            OperationDescription = string.Empty;
            m_isSynching = true;
            m_indeterminateSynching = true;
            indeterminateSynching();
        }

        /// <summary>
        /// The loop runs on a thread-pool task and polls the flag, so it stops at its next check
        /// after the flag is cleared.
        /// </summary>
        private void indeterminateSynching()
        {
            Task.Run(() =>
            {
                var cnt = 0;
                while (m_indeterminateSynching)
                {
                    // Shows one to three dots in turn: cnt 0 gives one dot, 2 gives three, 4 gives
                    // two.
                    OperationDescription = $"Syncing {new string('.', (cnt++ % 3) + 1)}";
                    Thread.Sleep(500);
                }
            });
        }

        /// <summary>
        /// The first progress report stops the animation and replaces it with a percentage, for
        /// example 40 gives "Syncing 40%".
        /// </summary>
        private void ViewModel_OnSyncStep(object sender, int status)
        {
            m_indeterminateSynching = false;
            OperationDescription = $"Syncing {status}%";
        }

        private void ViewModel_OnConnectionStatusChanged(object sender, bool connected)
        {
            //su online non faccio nulla perché devo ricevere lo stato del sync 
            if (connected)
                return;

            //è offline e devo lasciare lo stato (magari è stata interrotta la connessione mentre si stava facendo il sync)
            m_isSynching = false;
            // Clearing m_isSynching makes a later OnSyncCompleted do nothing, which keeps
            // "Offline" visible.
            m_indeterminateSynching = false;
            OperationDescription = "Offline";
        }
    }
}
