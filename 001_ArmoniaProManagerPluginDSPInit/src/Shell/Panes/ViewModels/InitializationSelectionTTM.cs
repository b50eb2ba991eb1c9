/*
 * Runs the TTM step of the initialization wizard, where the user picks a custom model and a
 * firmware and can save or load those choices as a settings file. The constructor starts a
 * background refresh of the remote firmware list for the fixed TTM model id. OnInitialize loads
 * the firmware list once, and onFirmwareListRetrieved reloads it when the refresh for that id
 * completes. getInitSettings takes a snapshot of the current choices for SaveSettings and
 * OnMovingNext, and setDspSettings applies a loaded snapshot back onto the available lists for
 * ImportSettings.
 */
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Device;
using ArmoniaProManager.Plugin.DSPInit.Localization;
using PowersoftSDK.ArmoniaProMan.Common;
using PowersoftSDK.ArmoniaProMan.Common.FirmwareManager;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Globalization;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.UI.ViewModels.WizardShell;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System;
using PowersoftSDK.Windows.Dialogs;
using Caliburn.Micro;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels
{
    public class InitializationSelectionTTM : InitializationSelectionFlexaBase
    {
        private const string TTM_MODELID = "DTTM12K4-TTM12K4";

        public InitializationSelectionTTM(WizardShellPane origin, IAudioPluginHost host) : base(origin, host, Guid.Parse("f326e838-7254-46df-af9e-8ebea69d9c00"))
        {
            // The refresh runs on a separate task, so the constructor returns without waiting for
            // the remote update.
            Task.Factory.StartNew(() => { FirmwareManager.Istance.UpdateRemoteFirmwareByModelId(TTM_MODELID); });
        }

        /// <summary>
        /// ModelUniqueID is left unset when no custom model is selected, and FirmwareInfo is left
        /// unset when the firmware update is skipped. A skip-update snapshot therefore carries no
        /// firmware.
        /// </summary>
        private DSPInitSettings getInitSettings()
        {
            DSPInitSettings current = new DSPInitSettings
            {
                OnlyFirmwareUpdate = OnlyFirmwareUpdate,
                SkipFirmwareUpdate = SkipFirmwareUpdate
            };

            if (SelectedCustomModel != null)
            {
                current.ModelUniqueID = SelectedCustomModel.UniqueId;
            }

            if (!SkipFirmwareUpdate)
            {
                current.FirmwareInfo = SelectedFirmware;
            }

            return current;
        }

        /// <summary>
        /// The stored model id is matched against AvailableCustomModels, and an id with no match
        /// leaves the current selection as it is. Firmware is matched by file name, so a file
        /// listing an unknown firmware, or none at all, sets SelectedFirmware to null.
        /// </summary>
        private void setDspSettings(DSPInitSettings settingsToApply)
        {
            var modelData = AvailableCustomModels.FirstOrDefault(cm => cm.UniqueId == settingsToApply.ModelUniqueID);

            if (modelData != null)
            {
                SelectedCustomModel = modelData;
            }

            OnlyFirmwareUpdate = settingsToApply.OnlyFirmwareUpdate;
            SkipFirmwareUpdate = settingsToApply.SkipFirmwareUpdate;

            if (!settingsToApply.SkipFirmwareUpdate)
            {
                SelectedFirmware = AvailableFirmwares.FirstOrDefault(fi => fi.FileName == settingsToApply.FirmwareInfo?.FileName);
            }
        }

        protected override IEnumerable<ModelData> getCustomModels()
        {
            // Only TTM models whose DSP type and BasedOn both equal the selected device's are
            // offered. The cast throws if the root is not a RootShellPaneViewModel.
            return ((RootShell.RootShellPaneViewModel)m_Root).KnownModels.OfType<TTMModelData>().Where(p => p.DSPType == DSPInitContext.Instance.Session.SelectedDevice.DspType && p.BasedOn == DSPInitContext.Instance.Session.SelectedDevice.ModelId);
        }

        /// <summary>
        /// For TTM, this override and the three after it report no minimum firmware version, no
        /// filtering and no filter regex.
        /// </summary>
        protected override bool hasMinFWVersion()
        {
            return false;
        }

        protected override bool isFWFiltered()
        {
            return false;
        }

        protected override Version minorFWVersion()
        {
            return null;
        }

        protected override System.Text.RegularExpressions.Regex filterRegex()
        {
            return null;
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // For TTM, skipping the firmware update is always allowed.
            CanSkipFirmwareUpdate = true;

            checkRemoteController();
        }

        protected override void onCustomModelUpdated(ModelData newModelData)
        {
        }

        protected override void onFirmwareListRetrieved(string modelId)
        {
            // Notifications for other model ids are ignored, so only TTM refreshes rebuild the
            // list.
            if (modelId == TTM_MODELID)
            {
                updateFirmwares(TTM_MODELID);
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            updateFirmwares(TTM_MODELID);
        }

        public void ImportSettings()
        {
            var fd = new OpenFileDialog
            {
                Filter = LocalizationManager.GetResource<String>(Localization.Helper.LocalizationSource, "OEM_InitializationSelectionSaveSettingsFileFilter"),
                Title = LocalizationManager.GetResource<String>(Localization.Helper.LocalizationSource, "OEM_InitializationSelectionLoadSettingsFileTitle"),
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = false,
                ValidateNames = true
            };

            // A cancelled dialog returns without changing anything.
            if (!fd.ShowDialog().GetValueOrDefault())
            {
                return;
            }

            var settings = new DSPInitSettings();

            // On a false return the current selection stays untouched and only the error box below
            // is shown.
            if(DSPInitContext.Instance.LoadSettings(DSPInitContext.Instance.Session.PowersoftModel, DSPInitContext.Instance.Session.SelectedDevice.DspType, 
                fd.FileName, out settings))
            {
                setDspSettings(settings);

                return;
            }

            IoC.Get<IWindowManagerEx>().ShowMessageBox(this, "The selected file is either invalid or is not referring to the selected model. Please select a new one and try again.", "Save model", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, null, null);
        }

        public override void OnMovingNext()
        {
            base.OnMovingNext();
            // The snapshot is stored in the session after the base step, so later panes read the
            // choices made here.
            DSPInitContext.Instance.Session.CurrentSettings = getInitSettings();
        }

        public void SaveSettings()
        {
            // The snapshot is taken before the dialog opens, and cancelling writes nothing.
            DSPInitSettings current = getInitSettings();

            SaveFileDialog fd = new SaveFileDialog
            {
                Filter = LocalizationManager.GetResource<String>(Localization.Helper.LocalizationSource, "OEM_InitializationSelectionSaveSettingsFileFilter"),
                Title = LocalizationManager.GetResource<String>(Localization.Helper.LocalizationSource, "OEM_InitializationSelectionSaveSettingsFileTitle"),
                ValidateNames = true
            };

            if (fd.ShowDialog().GetValueOrDefault())
            {
                DSPInitContext.Instance.SaveSettings(DSPInitContext.Instance.Session.PowersoftModel, current, DSPInitContext.Instance.Session.SelectedDevice.DspType, fd.FileName);
            }
        }

        public override void updateFirmwares()
        {
            // The parameterless form always refreshes for the TTM model id.
            updateFirmwares(TTM_MODELID);
        }
    }
}
