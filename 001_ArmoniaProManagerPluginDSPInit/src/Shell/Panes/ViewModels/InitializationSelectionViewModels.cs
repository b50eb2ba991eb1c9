/*
 * View models for a wizard pane that picks how a DSP device is initialized.
 * InitializationSelectionCustomModelOnly lets the user pick a custom model that matches the
 * selected device, and import or export that choice as a settings file. When the wizard moves on,
 * it writes a DSPInitSettings with the firmware update skipped into the shared DSPInitContext
 * session. InitializationSelectionFlexaBase adds firmware selection. While active, it listens to
 * FirmwareManager's list event and merges the manager's firmwares with local firmware files into
 * one observable list, updated on the UI thread. Its CanNext is derived from the model, the
 * firmware and the skip/only-update flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Localization;
using ArmoniaProManager.Plugin.DSPInit.RootShell;
using PowersoftSDK.ArmoniaProMan.Common.FirmwareManager;
using PowersoftSDK.ArmoniaProMan.Common.Interfaces;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Collections.Threading;
using PowersoftSDK.Globalization;
using PowersoftSDK.MVVM.Windows.Collections;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.UI.ViewModels.WizardShell;
using PowersoftSDK.UI.WizardShell;
using PowersoftSDK.Windows.Dialogs;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels
{
    /// <summary>
    /// Bindable label and selection pair; both setters raise a change notification on every
    /// assignment, even when the value is unchanged, because neither compares old and new values.
    /// </summary>
    public class Preset : Caliburn.Micro.PropertyChangedBase
    {
        private string m_PresetLabel;
        public string PresetLabel
        {
            get { return m_PresetLabel; }
            set
            {
                m_PresetLabel = value;
                NotifyOfPropertyChange(() => PresetLabel);
            }
        }

        private string m_SelectedPreset;
        
        public string SelectedPreset
        {
            get { return m_SelectedPreset; }
            set
            {
                m_SelectedPreset = value;
                NotifyOfPropertyChange(() => SelectedPreset);
            }
        }


        public Caliburn.Micro.BindableCollection<string> AvailablePresets { get; set; }
        public Preset()
        {
            // Created empty here so a binding never reads null, although the public setter can
            // still replace it.
            AvailablePresets = new Caliburn.Micro.BindableCollection<string>(); ;
        }
    }

    public abstract class InitializationSelectionBase : WizardShellPane
    {
        /// <summary>
        /// Throws before any state is set when host is null; the host is not stored here, only
        /// handed to the DoInitialization child.
        /// </summary>
        protected InitializationSelectionBase(WizardShellPane origin, IAudioPluginHost host, Guid guid)
            : base(guid)
        {
            if (host == null)
                throw new InvalidOperationException(LocalizationManager.GetResource<string>(Helper.LocalizationSource, "OEM_Error_InvalidApplicationHost"));

            Origin = origin;
            // Each pane adds a DoInitialization child built with this pane as its origin.
            Childrens.Add(new DoInitialization(this, host));
        }

        public void Back()
        {
            ((RootShellPaneViewModel)m_Root).MoveBack();
        }

        /// <summary>
        /// Going back skips one level of the origin chain and returns the origin's own origin, or
        /// null when this pane has no origin.
        /// </summary>
        public override IWizardShellPane GetBackMoveWizardPane()
        {
            if (Origin == null)
                return null;
            return Origin.Origin;
        }

        public void Next()
        {
            ((RootShellPaneViewModel)m_Root).MoveNext();
        }
    }

    public class InitializationSelectionCustomModelOnly : InitializationSelectionBase
    {
        private ModelData m_selectedCustomModel;

        /// <summary>
        /// Builds settings from the current selection. ModelUniqueID is null when no model is
        /// picked, and the firmware update is always skipped and never run alone.
        /// </summary>
        private DSPInitSettings getInitSettings()
        {
            return new DSPInitSettings
            {
                ModelUniqueID = SelectedCustomModel?.UniqueId,
                OnlyFirmwareUpdate = false,
                SkipFirmwareUpdate = true
            };
        }

        /// <summary>
        /// Replaces the session's CurrentSettings after the base step, so panes that follow read
        /// this pane's choice from DSPInitContext.Instance.Session.
        /// </summary>
        public override void OnMovingNext()
        {
            base.OnMovingNext();
            DSPInitContext.Instance.Session.CurrentSettings = getInitSettings();
        }

        private void setDspSettings(DSPInitSettings settingsToApply)
        {
            // Matches only by UniqueId among the models currently available. If nothing matches,
            // the existing selection stays, and the firmware flags in the loaded settings are
            // ignored.
            var modelData = AvailableCustomModels.FirstOrDefault(cm => cm.UniqueId == settingsToApply.ModelUniqueID);

            if (modelData != null)
            {
                SelectedCustomModel = modelData;
            }
        }

        public void ImportSettings()
        {
            var openDialog = new OpenFileDialog
            {
                Filter = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "OEM_InitializationSelectionSaveSettingsFileFilter"),
                Title = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "OEM_InitializationSelectionLoadSettingsFileTitle"),
				CheckFileExists = true,
				CheckPathExists = true,
				Multiselect = false,
				ValidateNames = true
			};
            // ShowDialog returns a nullable bool; null and false are both treated as a cancel.
            if (!openDialog.ShowDialog().GetValueOrDefault())
                return;

            var loadedSettings = new DSPInitSettings();

            // The loaded file is checked against the session's model and the selected device's DSP
            // type. On failure a message box is shown and the selection is left untouched.
            if (!DSPInitContext.Instance.LoadSettings(DSPInitContext.Instance.Session.PowersoftModel, DSPInitContext.Instance.Session.SelectedDevice.DspType, openDialog.FileName, out loadedSettings))
            {
                Caliburn.Micro.IoC.Get<IWindowManagerEx>().ShowMessageBox(
                    this,
                    "The selected file is either invalid or is not referring to the selected model. Please select a new one and try again.",
                    "Save model");
                return;
            }

            setDspSettings(loadedSettings);
        }

        public void SaveSettings()
        {
            // Settings are captured from the current selection before the dialog opens, and are
            // written only if the user confirms.
            DSPInitSettings settings = getInitSettings();

            var saveDialog = new SaveFileDialog
            {
                Filter = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "OEM_InitializationSelectionSaveSettingsFileFilter"),
                Title = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "OEM_InitializationSelectionSaveSettingsFileTitle"),
                ValidateNames = true
            };
            if (saveDialog.ShowDialog().GetValueOrDefault())
            {
                DSPInitContext.Instance.SaveSettings(DSPInitContext.Instance.Session.PowersoftModel, settings, DSPInitContext.Instance.Session.SelectedDevice.DspType, saveDialog.FileName);
            }
        }

        public InitializationSelectionCustomModelOnly(WizardShellPane origin, IAudioPluginHost host)
            : base(origin, host, new Guid("67DB81DF-FDCB-41F6-8FE9-A4DCF6789665"))
        {
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Refreshed on every activation from the session's selected device.
            BasedOn = DSPInitContext.Instance.Session.SelectedDevice.ModelId;
        }

        public string BasedOn { get; private set; }

        /// <summary>
        /// Evaluated again on each read, with no caching or change notification. It keeps known
        /// models whose DSP type and BasedOn match the selected device's DspType and ModelId.
        /// </summary>
        public IEnumerable<ModelData> AvailableCustomModels
        {
            get { return ((RootShellPaneViewModel)m_Root).KnownModels.Where(p => p.DSPType == DSPInitContext.Instance.Session.SelectedDevice.DspType && p.BasedOn == DSPInitContext.Instance.Session.SelectedDevice.ModelId); }
        }

        public ModelData SelectedCustomModel
        {
            get { return m_selectedCustomModel; }
            set
            {
                // An equal value returns early; otherwise CanNext is also notified so the Next
                // command's enabled state follows the selection.
                if (m_selectedCustomModel == value)
                    return;

                m_selectedCustomModel = value;
                NotifyOfPropertyChange(() => SelectedCustomModel);
                NotifyOfPropertyChange(() => CanNext);
            }
        }

        public bool CanNext
        {
            get { return (SelectedCustomModel != null); }
        }
    }

    /// <summary>
    /// Subclasses supply the custom models, the minimum-version and file-name filters, and
    /// reactions to firmware-list arrivals and model changes. The protected updateFirmwares
    /// overload does the list merge.
    /// </summary>
    public abstract class InitializationSelectionFlexaBase : WizardShellPane
    {
        protected IAudioPluginHost m_Host;
        /// <summary>
        /// Mutable backing list, exposed to bindings only through the read-only AvailableFirmwares
        /// wrapper. Its changes in updateFirmwares are queued with Execute.OnUIThread.
        /// </summary>
        private readonly ThreadSafeObservableCollection<FirmwareInfo> m_availableFirmwares;
        private bool m_canSkipFirmwareUpdate;
        private bool m_onlyFirmwareUpdate;
        private ModelData m_selectedCustomModel;
        private FirmwareInfo m_selectedFirmware;
        private bool m_skipFirmwareUpdate;

		protected abstract void onFirmwareListRetrieved(String modelId);
		protected abstract IEnumerable<ModelData> getCustomModels();
		protected abstract void onCustomModelUpdated(ModelData newModelData);
		protected abstract bool hasMinFWVersion();
		protected abstract bool isFWFiltered();
        protected abstract Version minorFWVersion();
        protected abstract Regex filterRegex();
        public abstract void updateFirmwares();

        protected InitializationSelectionFlexaBase(WizardShellPane origin, IAudioPluginHost host, Guid guid)
            : base(guid)
        {
            if (host == null)
                throw new InvalidOperationException(LocalizationManager.GetResource<string>(Helper.LocalizationSource, "OEM_Error_InvalidApplicationHost"));

            m_Host = host;
            Origin = origin;
            Childrens.Add(new DoInitialization(this, host));

            m_availableFirmwares = new ThreadSafeObservableCollection<FirmwareInfo>();
            AvailableFirmwares = m_availableFirmwares.AsReadOnlyBindable();

            // Removing before adding keeps the handler attached at most once, since OnActivate
            // repeats the same pair on the singleton.
            FirmwareManager.Istance.FirmwareListRetrieved -= Istance_FirmwareListRetrieved;
			FirmwareManager.Istance.FirmwareListRetrieved += Istance_FirmwareListRetrieved;
		}

        public FirmwareInfo SelectedFirmware
        {
            get { return m_selectedFirmware; }
            set
            {
                if (m_selectedFirmware == value)
                    return;

                m_selectedFirmware = value;
                NotifyOfPropertyChange(() => SelectedFirmware);
                NotifyOfPropertyChange(() => CanNext);
            }
        }
        public bool OnlyFirmwareUpdate
        {
            get { return m_onlyFirmwareUpdate; }
            set
            {
                if (m_onlyFirmwareUpdate == value)
                    return;

                m_onlyFirmwareUpdate = value;
                NotifyOfPropertyChange(() => OnlyFirmwareUpdate);
                NotifyOfPropertyChange(() => CanNext);

                // Turning this on clears SkipFirmwareUpdate; turning it off leaves the skip flag
                // as it is.
                if (m_onlyFirmwareUpdate)
                    SkipFirmwareUpdate = false;
            }
        }
        public bool SkipFirmwareUpdate
        {
            get { return m_skipFirmwareUpdate; }
            set
            {
                // Turning skip on is refused while CanSkipFirmwareUpdate is false; turning it off
                // is always accepted.
                if (m_skipFirmwareUpdate == value || (!CanSkipFirmwareUpdate && value))
                    return;

                m_skipFirmwareUpdate = value;
                NotifyOfPropertyChange(() => SkipFirmwareUpdate);
                NotifyOfPropertyChange(() => CanNext);
            }
        }

        public bool CanSkipFirmwareUpdate
        {
            get { return m_canSkipFirmwareUpdate; }
            set
            {
                if (m_canSkipFirmwareUpdate == value)
                    return;

                m_canSkipFirmwareUpdate = value;
                // Changing this flag does not reset a SkipFirmwareUpdate that is already on.
                NotifyOfPropertyChange(() => CanSkipFirmwareUpdate);
            }
        }

        public IEnumerable<ModelData> AvailableCustomModels
        {
			// Delegates to the subclass on every read.
			get { return getCustomModels(); }
        }

        public SimpleReadOnlyObservableCollection<FirmwareInfo> AvailableFirmwares { get; private set; }

        public ModelData SelectedCustomModel
        {
            get { return m_selectedCustomModel; }
            set
            {
                if (m_selectedCustomModel == value)
                    return;

                m_selectedCustomModel = value;
                NotifyOfPropertyChange(() => SelectedCustomModel);
                NotifyOfPropertyChange(() => CanNext);
				// The subclass hook runs after the notifications, including when the selection is
				// cleared to null.
				onCustomModelUpdated(m_selectedCustomModel);
			}
        }

        private void Istance_FirmwareListRetrieved(FirmwareManager obj, FirmwareManager.FirmwareListRetrievedEventArgs e)
        {
			onFirmwareListRetrieved(e.Model);
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Reattaches the handler after an earlier deactivation removed it; removing first
            // avoids a duplicate with the constructor's subscription.
            FirmwareManager.Istance.FirmwareListRetrieved -= Istance_FirmwareListRetrieved;
            FirmwareManager.Istance.FirmwareListRetrieved += Istance_FirmwareListRetrieved;
        }

        protected override void OnDeactivate(bool close)
        {
            // Detached before base deactivation, so list events stop reaching a pane that is not
            // shown.
            FirmwareManager.Istance.FirmwareListRetrieved -= Istance_FirmwareListRetrieved;
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Merges the manager's firmwares for firmwareId with local firmware files. When a minimum
        /// version applies, manager entries below it are dropped: with a minimum of 2.0, entries
        /// 1.9 and 2.1 leave only 2.1.
        /// </summary>
        protected void updateFirmwares(String firmwareId)
		{
            var fwIndex = FirmwareManager.Istance.GetFirmwares(firmwareId)
                                                .Where(fw => (!hasMinFWVersion() || (hasMinFWVersion() && fw.Version >= minorFWVersion())))
                                                .ToList();

			var Files = SettingsManager.Istance.GetFirmwareFiles(DSPInitContext.Instance.Session.SelectedDevice.DspType, true);

            // A local file with the same name wins over a manager entry. Any non-offline entry
            // already listed under that name is queued for removal.
            foreach (var fwPath in Files)
            {
                var alreadyStoredFirmwareInfo1 = fwIndex.FirstOrDefault(ofw => ofw.FileName == fwPath);
                if (alreadyStoredFirmwareInfo1 != null)
                    fwIndex.Remove(alreadyStoredFirmwareInfo1);

                var justCheckedFirmwareInfo = m_availableFirmwares.FirstOrDefault(ofw => !ofw.Offline && ofw.FileName == fwPath);
                if (justCheckedFirmwareInfo != null)
                    Caliburn.Micro.Execute.OnUIThread(() => m_availableFirmwares.Remove(justCheckedFirmwareInfo));
            }

            // Entries already listed are dropped from the manager results. File names already
            // listed as offline entries are dropped from Files, so neither is added twice.
            foreach (var existFwInfo in m_availableFirmwares)
            {
                var alreadyStoredFirmwareInfo2 = fwIndex.FirstOrDefault(ofw => ofw.FileName == existFwInfo.FileName);
                if (alreadyStoredFirmwareInfo2 != null)
                    fwIndex.Remove(alreadyStoredFirmwareInfo2);

                var existFile2 = Files.FirstOrDefault(ofw => ofw == existFwInfo.FileName);
                if (existFile2 != null && existFwInfo.Offline)
                    Files.Remove(existFile2);
            }

            // The remaining manager entries are added unless an entry with the same Version is
            // present, so duplicates are judged by version rather than file name.
            foreach (var info in fwIndex)
                Caliburn.Micro.Execute.OnUIThread(() =>
            {
                if (m_availableFirmwares.Any(i => i.Version == info.Version))
                    return;

                m_availableFirmwares.Add(info);
            });

            foreach (var info in Files)
            {
                // With both filters on, the version is parsed from group 1 of the first regex
                // match on the file name. If group 1 gives "1.5.0" and the minimum is 2.0, the
                // file is skipped. A name with no match or an unparsable version throws, is
                // caught, and is skipped too.
                if (hasMinFWVersion() && isFWFiltered())
                    try
                    {
                        var fileVersion = Version.Parse(filterRegex().Matches(info)[0].Groups[1].Value);
                        if (fileVersion < minorFWVersion())
                            continue;
                    }
                    catch
                    {
                        continue;
                    }

                Caliburn.Micro.Execute.OnUIThread(() =>
                {
                    if (m_availableFirmwares.Any(i => i.FileName == info))
                        return;
                    
					m_availableFirmwares.Insert(0, new FirmwareInfo(firmwareId, System.IO.Path.Combine(SettingsManager.Istance.GetFirmwarePath(DSPInitContext.Instance.Session.SelectedDevice.DspType), info), new Version(0, 0, 0, 0)) { FileName = info, Offline = true });
                });
            }

            // Checks the list as it stands when this line runs; the skip setter ignores the
            // request while CanSkipFirmwareUpdate is false.
            if (!m_availableFirmwares.Any())
                SkipFirmwareUpdate = true;
        }

        public void ImportNewFirmware()
        {
			string firmwarePath;
            // A cancelled or failed import returns without refreshing or changing the selection.
            if (!InitializationUtils.ImportNewFirmware(LocalizationManager.GetResource<string>(Helper.LocalizationSource, "LotoFirmwareFileFilter"), DSPInitContext.Instance.Session.SelectedDevice.DspType, out firmwarePath))
                return;

            updateFirmwares();
            // Selects the entry whose FileName equals the returned path; if none matches, the
            // selection becomes null and CanNext follows.
            SelectedFirmware = m_availableFirmwares.FirstOrDefault(fw => fw.FileName == firmwarePath);
        }

        protected void checkRemoteController()
        {
            // Runs only when remote control is enabled. A settings file that loads and leaves
            // CanNext true advances the wizard. Otherwise response code 1 is sent and the shell
            // returns home. The root must implement ISupportRemoteControl, and the cast happens
            // before loading in both paths.
            if (RemoteControllerContext.Istance.Enable)
            {
                var SupportResponse = (ISupportRemoteControl)m_Root;
                if (loadConfigurationFromFile(RemoteControllerContext.Istance.SettingsFile) && CanNext)
                {
                    Next();
                    return;
                }
                SupportResponse.UpdateResponse(1, "Settings are invalid");
                SupportResponse.Send();
                ((RootShellPaneViewModel)m_Root).MoveHome();
            }
        }

        /// <summary>
        /// Emptiness and existence are checked on the context's SettingsFile while loading uses
        /// path; the only caller passes that same file.
        /// </summary>
        private bool loadConfigurationFromFile(string path)
        {
            if (string.IsNullOrWhiteSpace(RemoteControllerContext.Istance.SettingsFile))
                return false;

            if (!System.IO.File.Exists(RemoteControllerContext.Istance.SettingsFile))
                return false;

            var loadedSettings = new DSPInitSettings();
            if (!DSPInitContext.Instance.LoadSettings(DSPInitContext.Instance.Session.PowersoftModel, DSPInitContext.Instance.Session.SelectedDevice.DspType, path, out loadedSettings))
                return false;

            setDspSettings(loadedSettings);
            return true;
        }

        /// <summary>
        /// Order matters. The model is set first, which runs the subclass hook. OnlyFirmwareUpdate
        /// comes before SkipFirmwareUpdate, so an only-update file clears skip first. Skip=true is
        /// still refused when skipping is not allowed, and the firmware is taken from the file only
        /// when the file does not skip.
        /// </summary>
        private void setDspSettings(DSPInitSettings settingsToApply)
        {
            var modelData = AvailableCustomModels.FirstOrDefault(cm => cm.UniqueId == settingsToApply.ModelUniqueID);
            if (modelData == null)
                return;

            SelectedCustomModel = modelData;
            OnlyFirmwareUpdate = settingsToApply.OnlyFirmwareUpdate;
            SkipFirmwareUpdate = settingsToApply.SkipFirmwareUpdate;

            if (!settingsToApply.SkipFirmwareUpdate)
            {
                SelectedFirmware = settingsToApply.FirmwareInfo;
            }
        }

        public bool CanNext
        {
            get
            {
                // An only-update run needs just a firmware. Otherwise a model is required, a
                // firmware is required unless skipping, and the subclass has the last word through
                // CanGoNext. For example, with a model, skip off and no firmware, the result is
                // false.
                if (OnlyFirmwareUpdate)
                    return (SelectedFirmware != null);

                if ((SelectedCustomModel == null))
                    return false;

                if ((!SkipFirmwareUpdate && SelectedFirmware == null))
                    return false;

                return CanGoNext();
            }
        }

		/// <summary>
		/// Extra condition for subclasses; the default adds no restriction.
		/// </summary>
		protected virtual Boolean CanGoNext()
		{
			return true;
		}

        public void Next()
        {
            ((RootShellPaneViewModel)m_Root).MoveNext();
        }

        public void Back()
        {
            ((RootShellPaneViewModel)m_Root).MoveBack();
        }

        public override IWizardShellPane GetBackMoveWizardPane()
        {
            if (Origin == null)
                return null;
            return Origin.Origin;
        }
    }
}
