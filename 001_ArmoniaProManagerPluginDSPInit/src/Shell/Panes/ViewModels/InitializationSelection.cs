/*
 * Drives one wizard pane where the user picks how a DSP device is initialized: a full
 * initialization (model, serial, modules, presets, default PAM, firmware) or a firmware update
 * only. Property setters form a chain: choosing a device rebuilds the preset slots, choosing a
 * model prefills modules and refreshes the PAM list, and every change re-raises CanNext so the
 * Next button stays in step. Choices are packed into a DSPInitSettings by getDspSettings and
 * applied back by setDspSettings, which imports, session restore and remote control all use. Next
 * saves the settings in a temporary session folder and OnActivate reloads them from there when the
 * pane is shown again. With remote control enabled, OnActivate loads a settings file and advances
 * without user input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Device;
using ArmoniaProManager.Plugin.DSPInit.Localization;
using ArmoniaProManager.Plugin.DSPInit.PresetDescription;
using ArmoniaProManager.Plugin.DSPInit.RootShell;
using Caliburn.Micro;
using IPALCommon.ProtocolData;
using PowersoftSDK.ArmoniaProMan.Common;
using PowersoftSDK.ArmoniaProMan.Common.Helpers;
using PowersoftSDK.ArmoniaProMan.Common.Interfaces;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.Common;
using PowersoftSDK.Audio.Common.Interfaces;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Audio.Entities.Status;
using PowersoftSDK.Audio.Models.Flexa;
using PowersoftSDK.Entities;
using PowersoftSDK.MVVM.Windows;
using PowersoftSDK.MVVM.Windows.Extensions;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.UI.ViewModels.Shell;
using PowersoftSDK.UI.ViewModels.WizardShell;
using PowersoftSDK.UI.WizardShell;
using PowersoftSDK.Windows.Dialogs;
using LocalizationManager = PowersoftSDK.Globalization.LocalizationManager;
using ParentShell = PowersoftSDK.UI.ViewModels.Shell.Shell;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels
{
    /// <summary>
    /// Wizard pane bound to a view by Caliburn.Micro; most setters raise change notifications for
    /// the derived properties that read the same fields, so those notification lists must be kept
    /// in step when new dependencies are added.
    /// </summary>
    public class InitializationSelection : WizardShellPane
    {
        /// <summary>
        /// True when module 1 comes from the selected model's own definition;
        /// EnableModule1Selection then locks the module 1 picker.
        /// </summary>
        private bool m_Module1Predefined;
        private bool m_Module2Predefined;
        /// <summary>
        /// Module type of the current module 1, written by loadPresets and used by
        /// AvailableModules2 to offer only modules of the same type for slot 2.
        /// </summary>
        private enModuleType m_SelectedModuleType;
        private string m_settingsModule1Label;
        private bool m_skipFirmwareUpdate;
        private ModelData m_SelectedAvailableModel;
        private string m_SelectedAvailableDefaultPam;
        private string m_SelectedAvailableFirmware;
        private string m_Module1SelectedItem;
        private string m_Module2SelectedItem;
        /// <summary>
        /// Temporary folder created once in the constructor; Next writes a settings file here per
        /// device ModelId and OnActivate reads it back.
        /// </summary>
        private string m_sessionPath;
        
        private readonly IAudioPluginHost m_Host;
        private bool m_onlyFirmwareUpdate;
        private DspType m_dspType;
        private DeviceViewModel m_selectedDevice;
        private bool m_forceFirmwareUpdate;
        /// <summary>
        /// Backing field for NModules; only used to choose the module 1 label text.
        /// </summary>
        private int m_NModules;
        /// <summary>
        /// Created once in the constructor and cleared and refilled by loadPresets, never replaced,
        /// so the handler bookkeeping there stays valid.
        /// </summary>
        private BindableCollection<Preset> m_Presets;
        private string m_SerialNumber;

        /// <summary>
        /// Switches between firmware-only mode and full initialization; CanNext checks only the
        /// firmware choice while this is true.
        /// </summary>
        public bool OnlyFirmwareUpdate
        {
            get => m_onlyFirmwareUpdate;
            set
            {
                // Skips the notification burst when nothing changed, so bindings that push the
                // same value back do not loop.
                if (m_onlyFirmwareUpdate == value) return;

                m_onlyFirmwareUpdate = value;
                NotifyOfPropertyChange(() => OnlyFirmwareUpdate);
                #region OnlyFirmwareUpdate updates

                // Every property below reads OnlyFirmwareUpdate (directly or through
                // OperatingModeInitializer), so each must be re-read by the view.
                NotifyOfPropertyChange(() => OperatingModeInitializer);
                NotifyOfPropertyChange(() => EnableModule1Selection);
                NotifyOfPropertyChange(() => EnableModule2Selection);
                NotifyOfPropertyChange(() => CanNext);
                NotifyOfPropertyChange(() => CanImportPamFile); 
                #endregion
            }
        }

        /// <summary>
        /// Lets the user skip flashing firmware, but only when the device is already up to date.
        /// </summary>
        public bool SkipFirmwareUpdate
        {
            get { return m_skipFirmwareUpdate; }
            set
            {
                // When the device firmware is older than the latest supported version the new
                // value is dropped silently, so skipping stays off and the firmware update is
                // forced; no notification is raised either.
                if (SelectedDevice.LatestSupportedFirmwareVersion > SelectedDevice.FirmwareVersion)
                    return;

                m_skipFirmwareUpdate = value;
                NotifyOfPropertyChange(() => CanNext);
                NotifyOfPropertyChange(()=>SkipFirmwareUpdate);
            }
        }

        /// <summary>
        /// Selecting a model prefills module slots from the model's own module list and marks them
        /// predefined so the pickers are locked.
        /// </summary>
        public ModelData SelectedAvailableModel
        {
            get { return m_SelectedAvailableModel; }
            set
            {
                // Flags are reset first so a model without predefined modules unlocks the pickers
                // again; the previous module selections are not cleared in that case.
                m_Module1Predefined = false;
                m_Module2Predefined = false;
                m_SelectedAvailableModel = value;

                if (SelectedAvailableModel != null && m_SelectedAvailableModel.Modules.Any())
                {
                    if (!string.IsNullOrEmpty(m_SelectedAvailableModel.Modules[0]))
                    {
                        // Goes through the property setter, so loadPresets runs and the preset
                        // slots are rebuilt for the new module 1.
                        Module1SelectedItem = m_SelectedAvailableModel.Modules[0];
                        m_Module1Predefined = true;
                    }
                    // Example: a model with Modules = ["A", ""] fills only slot 1; slot 2 stays
                    // editable because its entry is empty.
                    if (m_SelectedAvailableModel.Modules.Count() > 1 &&
                        !string.IsNullOrEmpty(m_SelectedAvailableModel.Modules[1]))
                    {
                        Module2SelectedItem = m_SelectedAvailableModel.Modules[1];
                        m_Module2Predefined = true;
                    }
                }

                // The PAM list, module list and enable flags all depend on the model, so they are
                // re-read after it changes.
                NotifyOfPropertyChange(() => AvailableDefaultPams);
                NotifyOfPropertyChange(() => SelectedAvailableModel);
                NotifyOfPropertyChange(() => AvailableModules);
                NotifyOfPropertyChange(() => EnableModule1Selection);
                NotifyOfPropertyChange(() => EnableModule2Selection);
                NotifyOfPropertyChange(() => CanNext);
                NotifyOfPropertyChange(() => CanImportPamFile);
            }
        }

        /// <summary>
        /// The header is hidden for M_DRIVE and IPAL and shown for every other DSP type.
        /// </summary>
        public Visibility HeaderVisibility
        {
            get
            {
                return (DspType == DspType.M_DRIVE || DspType == DspType.IPAL) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Rebuilt on every read from the root pane's known models: only models of the selected
        /// device's DSP type, and custom models when PowersoftModels is false or non-custom ones
        /// when it is true.
        /// </summary>
        public BindableCollection<ModelData> AvailableModels
        {
            get
            {
                var availableModels = ((RootShellPaneViewModel)Root).KnownModels.Where(
                            p => (p.DSPType == SelectedDevice.DspType) && (p.IsCustom == (!PowersoftModels))).ToArray();

                var models = new BindableCollection<ModelData>();
                models.AddRange(availableModels);
                return models;
            }
        }

        /// <summary>
        /// Empty until a model is picked; afterwards lists the PAM files stored for this DSP type
        /// and model id.
        /// </summary>
        public BindableCollection<string> AvailableDefaultPams
        {
            get
            {
                var files = new BindableCollection<string>();

                if (SelectedAvailableModel == null)
                    return files;

                var pamFiles = SettingsManager.Istance.GetPamFiles(SelectedDevice.DspType, SelectedAvailableModel.UniqueId);
                files.AddRange(pamFiles);
                return files;
            }
        }

        /// <summary>
        /// True only for IPAL or M_DRIVE devices that have a default PAM selected.
        /// </summary>
        public bool ShowPamDetails
        {
            get { return (SelectedDevice.DspType == DspType.IPAL | SelectedDevice.DspType == DspType.M_DRIVE) && !string.IsNullOrEmpty(SelectedAvailableDefaultPam); }
        }

        /// <summary>
        /// Looks up the text for the selected PAM in the description table of the device's DSP
        /// type; stays empty when ShowPamDetails is false.
        /// </summary>
        public string PamDetails
        {
            get
            { 
                var details = string.Empty;
                if (ShowPamDetails)
                {
                    switch (SelectedDevice.DspType)
                    {
                        case (DspType.IPAL):
                            PresetDescription.PresetDescription.Ipal.TryGetValue(this.SelectedAvailableDefaultPam, out details);
                            break;
                        case (DspType.M_DRIVE):
                            PresetDescription.PresetDescription.MDrive.TryGetValue(this.SelectedAvailableDefaultPam, out details);
                            break;
                    }
                }
                return details;
            }
        }

        public string SelectedAvailableDefaultPam
        {
            get { return m_SelectedAvailableDefaultPam; }
            set
            {

                // Equality check stops repeated notifications when the same PAM is reselected.
                if (m_SelectedAvailableDefaultPam == value)
                    return;

                m_SelectedAvailableDefaultPam = value;
                NotifyOfPropertyChange(() => SelectedAvailableDefaultPam);
                NotifyOfPropertyChange(() => ShowPamDetails);
                NotifyOfPropertyChange(() => PamDetails);
                NotifyOfPropertyChange(() => CanNext);
            }
        }

        /// <summary>
        /// Builds the firmware list on every read, filtering the files by version; reading it also
        /// sets decryption options on SelectedDevice for DSPL devices.
        /// </summary>
        public BindableCollection<string> AvailableFirmwares
        {
            get
            {
                var files = new BindableCollection<string>();

                // Starts from the firmware files for the device's DSP type that the settings
                // manager cross-checks against supported versions.
                var firmwareFiles = SettingsManager.Istance.GetFirmwareFiles(SelectedDevice.DspType, crossCheckSupportedVersion: true);
                //if DSPL try to parse the version for supported firmware list.
                if (DspType == DspType.DSPL)
                {
                    var supportedFirmwares = new List<string>();
                    // Devices already on 2.0.0 or later are flagged for decrypted firmware, and
                    // the flag also selects which files are kept below.
                    var consider = SelectedDevice.FirmwareVersion >= PowersoftSDK.Entities.Firmware.FirmwareVersion.Parse("2.0.0");
                    SelectedDevice.DecryptFirmware = consider;

                    // The ASCII bytes of this text are the preamble searched for at the start of
                    // each file; its length, 10 bytes, is also the number of bytes the device
                    // skips before decrypting.
                    var skipBuffer = "DSPL-2.0.0";
                    var preamboleData = Encoding.ASCII.GetBytes(skipBuffer);
                    SelectedDevice.FirmwareBytesToSkipBeforeDecrypt = preamboleData.Length;

                    foreach (var fm in firmwareFiles)
                    {
                        using(var br = new BinaryReader(new FileStream(Path.Combine(SettingsManager.Istance.GetFirmwarePath(DspType), fm), FileMode.Open)))
                        {
                            br.BaseStream.Seek(0, SeekOrigin.Begin);
                            // Keeps a file when its first 10 bytes match the preamble for a 2.0.0+
                            // device, or do not match for an older device; e.g. an older device
                            // with a file starting with the preamble gives true == false, so the
                            // file is dropped.
                            var result = consider == preamboleData.SequenceEqual(br.ReadBytes(10));

                            if(result) supportedFirmwares.Add(fm);                            
                        }
                    }
                    firmwareFiles = supportedFirmwares;
                }   

                if (m_dspType == DspType.M_DRIVE || m_dspType == DspType.IPAL)
                {
                    // For M_DRIVE and IPAL only files whose name carries a version at least equal
                    // to the device's latest supported version are kept.
                    firmwareFiles = firmwareFiles.Where(f =>
                    {
                        // Takes the first group of three digit runs found in the file name; that
                        // text is parsed as the file's version.
                        var matches = Regex.Matches(Path.GetFileNameWithoutExtension(f), @"\d+.\d+.\d+");
                        try
                        {
                            var result = PowersoftSDK.Entities.Firmware.FirmwareVersion.Parse(matches[0].Groups[0].Value) >=
                                   m_selectedDevice.LatestSupportedFirmwareVersion;

                            return result;
                        }
                        catch (Exception)
                        {
                            // A name with no version match or an unparsable version throws here,
                            // and such files are kept rather than hidden.
                            return true;
                        }
                    }).ToList();
                }


                foreach (var fm in firmwareFiles)
                {
                    // The view shows names without extension, and SelectedAvailableFirmware stores
                    // that same form.
                    files.Add(Path.GetFileNameWithoutExtension(fm));
                }

                return files;
            }
        }

        public string SelectedAvailableFirmware
        {
            get { return m_SelectedAvailableFirmware; }
            set
            {
                m_SelectedAvailableFirmware = value;
                NotifyOfPropertyChange(()=>SelectedAvailableFirmware);
                NotifyOfPropertyChange(() => CanNext);
            }
        }

        /// <summary>
        /// Prefilled from the device when SelectedDevice is set, or from the remote context in
        /// remote mode; CanNext validates it.
        /// </summary>
        public string SerialNumber
        {
            get { return m_SerialNumber; }
            set
            {
                m_SerialNumber = value;
                NotifyOfPropertyChange(()=>SerialNumber);
                NotifyOfPropertyChange(() => CanNext);
            }
        }


        /// <summary>
        /// Setting module 1 rebuilds the preset slots because the module decides the preset filter
        /// and the module type used for slot 2.
        /// </summary>
        public string Module1SelectedItem
        {
            get { return m_Module1SelectedItem; }
            set
            {
                m_Module1SelectedItem = value;
                NotifyOfPropertyChange(()=>Module1SelectedItem);
                // loadPresets must run before AvailableModules2 is re-read, since it stores the
                // module type that list filters by.
                loadPresets();
                NotifyOfPropertyChange(() => AvailableModules2);
                NotifyOfPropertyChange(() => CanNext);
            }
        }

        public string Module2SelectedItem
        {
            get { return m_Module2SelectedItem; }
            set
            {
                m_Module2SelectedItem = value;
                NotifyOfPropertyChange(() => Module2SelectedItem);
                NotifyOfPropertyChange(() => CanNext);
            }
        }

        /// <summary>
        /// Shown when the device's DSP type has at least one module, and the slot 2 picker below
        /// only when it has two or more.
        /// </summary>
        public Visibility AvailableModule1Visibility
        {
            get { return Utils.GetModelModules(SelectedDevice.DspType) > 0 ? Visibility.Visible : Visibility.Collapsed; }

        }

        public Visibility AvailableModules2Visibility
        {
            get { return Utils.GetModelModules(SelectedDevice.DspType) > 1 ? Visibility.Visible : Visibility.Collapsed; }

        }

        /// <summary>
        /// Module files for the device's DSP type; custom models pass an empty model name, standard
        /// models pass their own name.
        /// </summary>
        public BindableCollection<string> AvailableModules
        {
            get
            {
                var files = new BindableCollection<string>();

                if (SelectedAvailableModel != null)
                {
                    var modulesFiles = SettingsManager.Istance.GetModulesFiles(SelectedDevice.DspType,
                        (SelectedAvailableModel.IsCustom ? string.Empty : SelectedAvailableModel.Name));
                    files.AddRange(modulesFiles);
                }                

                return files;
            }
        }

        /// <summary>
        /// Once module 1 is chosen, slot 2 offers only modules of the same module type as module 1.
        /// </summary>
        public BindableCollection<string> AvailableModules2
        {
            get
            {
                //only one module selection
                if (string.IsNullOrEmpty(Module1SelectedItem)) return AvailableModules;

                var files = new BindableCollection<string>();
                foreach (var m in AvailableModules)
                {

                    // Each candidate is resolved through the settings manager to read its
                    // ModuleType; this uses SelectedAvailableModel.Name even for custom models.
                    if (SettingsManager.Istance.GetModule(SelectedDevice.DspType, SelectedAvailableModel.Name, m).ModuleType == m_SelectedModuleType)
                        files.Add(m);
                }

                return files;
            }
        }

        /// <summary>
        /// Changing device rebuilds presets for its DSP type and copies its serial number into
        /// SerialNumber, or an empty string when no device is set.
        /// </summary>
        public DeviceViewModel SelectedDevice
        {
            get { return m_selectedDevice; }
            set
            {
                m_selectedDevice = value;
                loadPresets();
                NotifyOfPropertyChange(()=>SelectedDevice);
                // Goes through the SerialNumber setter so CanNext is re-read with the new serial.
                SerialNumber = m_selectedDevice == null ? String.Empty : m_selectedDevice.Serial;
            }
        }


        public bool OperatingModeInitializer => !OnlyFirmwareUpdate;

        /// <summary>
        /// Set in OnActivate when the device firmware is older than the latest supported version;
        /// only the pane itself can change it.
        /// </summary>
        public bool ForceFirmwareUpdate
        {
            get { return m_forceFirmwareUpdate; }
            private set
            {
                if (m_forceFirmwareUpdate == value)
                    return;

                m_forceFirmwareUpdate = value;
                NotifyOfPropertyChange(()=>ForceFirmwareUpdate);
            }
        }

        /// <summary>
        /// Module pickers are enabled only in full initialization mode, for standard models, and
        /// when the model did not predefine that slot.
        /// </summary>
        public bool EnableModule1Selection
        {
            get { return OperatingModeInitializer && PowersoftModels && !m_Module1Predefined; }
        }

        public bool EnableModule2Selection
        {
            get { return OperatingModeInitializer && PowersoftModels && !m_Module2Predefined; }
        }

        /// <summary>
        /// PAM import needs a selected model because the destination folder and the compatibility
        /// check both use its unique id.
        /// </summary>
        public bool CanImportPamFile
        {
            get { return (SelectedAvailableModel != null) && OperatingModeInitializer; }
        }

        /// <summary>
        /// Selects between standard models (true) and custom models (false); it changes model
        /// filtering, labels and which presets and PAMs are required.
        /// </summary>
        public bool PowersoftModels { get; set; }

        /// <summary>
        /// Setting the DSP type picks the module description text and, for IPAL and M_DRIVE, forces
        /// full initialization mode.
        /// </summary>
        public DspType DspType
        {
            get { return m_dspType; }
            set
            {
                m_dspType = value;
                if (m_dspType == DspType.DSPC || m_dspType == DspType.DSPD)
                    this.SetLocalized(x => x.SettingsModuleLabelDescription, Helper.LocalizationSource, "OEM_InitializationSelectionSettingsModuleDSPC_DLabelDescription");
                else
                    this.SetLocalized(x => x.SettingsModuleLabelDescription, Helper.LocalizationSource, "OEM_InitializationSelectionSettingsModuleLabelDescription");

                //DSPM initializer allways full initializer mode
                if (m_dspType == DspType.IPAL || m_dspType == DspType.M_DRIVE)
                {
                    // Uses the property setter so the enable flags and CanNext are re-read along
                    // with the mode change.
                    OnlyFirmwareUpdate = false;
                }
                NotifyOfPropertyChange(()=> SettingsModuleLabelDescription);
                NotifyOfPropertyChange(()=>DspType);
            }
        }

        /// <summary>
        /// Only the label changes here: exactly one module uses the singular label, any other count
        /// the numbered one.
        /// </summary>
        public int NModules
        {
            get { return m_NModules; }
            set
            {
                m_NModules = value;
                if (m_NModules == 1)
                    this.SetLocalized(x => x.SettingsModule1Label, Helper.LocalizationSource, "OEM_InitializationSelectionSettingsModuleLabel");
                else
                    this.SetLocalized(x => x.SettingsModule1Label, Helper.LocalizationSource, "OEM_InitializationSelectionSettingsModule1Label");

                NotifyOfPropertyChange(()=>SettingsModule1Label);
                NotifyOfPropertyChange(()=>NModules);
            }
        }

        public BindableCollection<Preset> Presets
        {
            get { return m_Presets; }
            set
            {
                m_Presets = value;
                NotifyOfPropertyChange(()=>Presets);
            }
        }
        #region labels strings

        public string OperatingModeLabel { get; set; }
        public string OperatingModeInitializerLabel { get; set; }
        public string OperatingModeFirmwareUpdateLabel { get; set; }
        public string SettingsLabel { get; set; }
        public string SettingsModelLabel { get; set; }
        public string SettingsSerialLabel { get; set; }
        public string SettingsModule1Label
        {
            get { return m_settingsModule1Label; }
            set
            {
                m_settingsModule1Label = value;
                NotifyOfPropertyChange(()=>SettingsModule1Label);
            }
        }
        public string SettingsModule2Label { get; set; }
        public string SettingsFirmwareLabel { get; set; }
        public string SettingsSkipFirmwareLabel { get; set; }
        public string SettingsImportFirmwareLabel { get; set; }
        public string SettingsImportPamLabel { get; set; }
        public string SettingsPamDescriptionLabel { get; set; }
        public string NetworkLabel { get; set; }
        public string NetworkLinkStateLabel { get; set; }
        public string NetworkProtocolIDLabel { get; set; }
        public string NetworkLinkIDLabel { get; set; }
        public string PresetsImportLabel { get; set; }
        public string SelectionSaveLabel { get; set; }
        public string SelectionImportLabel { get; set; }
        public string NextButtonLabel { get; set; }
        public string BackButtonLabel { get; set; }
        public string PresetsLabel { get; set; }

        /// <summary>
        /// Builds a slot caption from the localized preset text and a 1-based number; index 0
        /// yields "&lt;text&gt; 1".
        /// </summary>
        public string PresetsPresetLabel(int index) => $"{LocalizationManager.GetResource<string>(Helper.LocalizationSource, @"OEM_InitializationSelectionPresetLabel")} {(index + 1).ToString()}";

        public string OperatingModeInitializerLabelDescription { get; set; }
        public string OperatingModeFirmwareUpdateLabelDescription { get; set; }
        public string SettingsModelLabelDescription { get; set; }
        public string SettingsSerialLabelDescription { get; set; }
        public string SettingsModuleLabelDescription { get; set; }
        public string SettingsFirmwareLabelDescription { get; set; }
        public string SettingsImportFirmwareLabelDescription { get; set; }
        public string SettingsImportPamLabelDescription { get; set; }
        public string PresetsImportLabelDescription { get; set; }
        public string SelectionSaveLabelDescription { get; set; }
        public string SelectionImportLabelDescription { get; set; }
        public string NextButtonLabelDescription { get; set; }
        public string BackButtonLabelDescription { get; set; }
        #endregion
        

        /*---------------------------------------
		 * Constructor
		---------------------------------------*/

        public InitializationSelection(WizardShellPane origin, IAudioPluginHost host)
            : base(new Guid("{05BAD2E1-DF30-4549-A162-75B2B2DE3A24}"))
        {
            // The host supplies the audio model manager used to validate imported PAMs, so
            // construction fails without it.
            if (host == null)
            {
                throw new InvalidOperationException(LocalizationManager.GetResource<string>(Helper.LocalizationSource, @"OEM_Error_InvalidApplicationHost"));
            }
            m_Host = host;
            Origin = origin;
            // Set on the backing field so no notifications or dependent reads run before the pane
            // is fully built.
            m_onlyFirmwareUpdate = false;

            this.SetLocalized(x => x.OperatingModeLabel, Helper.LocalizationSource, @"OEM_InitializationSelection_OperatingModeLabel");
            this.SetLocalized(x => x.OperatingModeInitializerLabel, Helper.LocalizationSource, @"OEM_InitializationSelection_OperatingModeInitializerLabel");
            this.SetLocalized(x => x.OperatingModeFirmwareUpdateLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionOperatingModeFirmwareUpdateLabel");
            this.SetLocalized(x => x.SettingsLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionSettingsLabel");
            this.SetLocalized(x => x.SettingsFirmwareLabel, Helper.LocalizationSource, @"Firmware");
            this.SetLocalized(x => x.SettingsSkipFirmwareLabel, Helper.LocalizationSource, @"SkipFirmwareUpdate");
            this.SetLocalized(x => x.SettingsImportFirmwareLabel, Helper.LocalizationSource, @"ImportNewFirmware");
            this.SetLocalized(x => x.NetworkLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionNetworkLabel");
            this.SetLocalized(x => x.NetworkLinkStateLabel, Helper.LocalizationSource, @"LinkState");
            this.SetLocalized(x => x.NetworkProtocolIDLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionNetworkProtocolIDLabel");
            this.SetLocalized(x => x.NetworkLinkIDLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionNetworkLinkIDLabel");
            this.SetLocalized(x => x.SettingsImportPamLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionSettingsImportPamLabel");
            this.SetLocalized(x => x.SettingsPamDescriptionLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionSettingsPamDescriptionLabel");
            this.SetLocalized(x => x.PresetsImportLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionPresetsImportLabel");
            this.SetLocalized(x => x.SelectionSaveLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionSelectionSaveLabel");
            this.SetLocalized(x => x.SelectionImportLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionSelectionImportLabel");
            this.SetLocalized(x => x.NextButtonLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionNextButtonLabel");
            this.SetLocalized(x => x.BackButtonLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionBackButtonLabel");
            this.SetLocalized(x => x.SettingsModule2Label, Helper.LocalizationSource, @"OEM_InitializationSelectionSettingsModule2Label");
            this.SetLocalized(x => x.PresetsLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionPresetsLabel");


            this.SetLocalized(x => x.OperatingModeInitializerLabelDescription, Helper.LocalizationSource, @"OEM_InitializationSelection_OperatingModeInitializerLabelDescription");
            this.SetLocalized(x => x.OperatingModeFirmwareUpdateLabelDescription, Helper.LocalizationSource, @"OEM_InitializationSelectionOperatingModeFirmwareUpdateLabelDescription");
            this.SetLocalized(x => x.SettingsModelLabelDescription, Helper.LocalizationSource, @"OEM_InitializationSelectionSettingsModelLabelDescription");
            this.SetLocalized(x => x.SettingsSerialLabelDescription, Helper.LocalizationSource, @"OEM_InitializationSelectionSettingsSerialLabelDescription");
            this.SetLocalized(x => x.SettingsFirmwareLabelDescription, Helper.LocalizationSource, @"OEM_InitializationSelectionSettingsFirmwareLabelDescription");
            this.SetLocalized(x => x.SettingsImportFirmwareLabelDescription, Helper.LocalizationSource, @"OEM_InitializationSelectionSettingsImportFirmwareLabelDescription");
            this.SetLocalized(x => x.SettingsImportPamLabelDescription, Helper.LocalizationSource, @"OEM_InitializationSelectionSettingsImportPamLabelDescription");
            this.SetLocalized(x => x.PresetsImportLabelDescription, Helper.LocalizationSource, @"OEM_InitializationSelectionPresetsImportLabelDescription");
            this.SetLocalized(x => x.SelectionSaveLabelDescription, Helper.LocalizationSource, @"OEM_InitializationSelectionSelectionSaveLabelDescription");
            this.SetLocalized(x => x.SelectionImportLabelDescription, Helper.LocalizationSource, @"OEM_InitializationSelectionSelectionImportLabelDescription");
            // Starts with the DSPC/DSPD description; the DspType setter replaces it once the real
            // type is known.
            this.SetLocalized(x => x.SettingsModuleLabelDescription, Helper.LocalizationSource, @"OEM_InitializationSelectionSettingsModuleDSPC_DLabelDescription");
            this.SetLocalized(x => x.NextButtonLabelDescription, Helper.LocalizationSource, @"OEM_InitializationSelectionNextButtonLabelDescription");
            this.SetLocalized(x => x.BackButtonLabelDescription, Helper.LocalizationSource, @"OEM_InitializationSelectionBackButtonLabelDescription");

            // Must be created before loadPresets, which iterates and clears this collection.
            m_Presets = new BindableCollection<Preset>();

            // SelectedDevice is still null here, so this only clears the empty list and raises the
            // Presets notification.
            loadPresets();
            m_sessionPath = Utils.GetTemporaryDirectory();

            // The initialization pane is the only child; GetNextMoveWizardPane returns it.
            Childrens.Add(new DoInitialization(this, host));
        }

        public override IWizardShellPane GetNextMoveWizardPane()
        {
            return Childrens[0];
        }

        public override IWizardShellPane GetBackMoveWizardPane()
        {
            // Going back skips the origin pane and returns the pane before it, or null when either
            // is missing.
            return Origin?.Origin;
        }

        /// <summary>
        /// Packs the current choices into a new settings object; used by saving, Next and the save
        /// dialog.
        /// </summary>
        private DSPInitSettings getDspSettings()
        {
            var settings = new DSPInitSettings();
            settings.SkipFirmwareUpdate = SkipFirmwareUpdate;
            settings.OnlyFirmwareUpdate = OnlyFirmwareUpdate;

            // Model name and id stay unset when no model is chosen; ConfigurationSave tests the id
            // to reject that case.
            if (SelectedAvailableModel != null)
            {
                settings.ModelName = SelectedAvailableModel.Name;
                settings.ModelUniqueID = SelectedAvailableModel.UniqueId;
            }

            settings.Presets.Clear();
            if (m_Presets != null)
            {
                foreach (var p in m_Presets)
                {
                    settings.Presets.Add(p.SelectedPreset);
                }
            }
            settings.DefaultPam = SelectedAvailableDefaultPam;
            settings.Firmware = SelectedAvailableFirmware;
            settings.Modules.Clear();
            // Module 1 is added only when chosen, while module 2 is added for two-module DSP types
            // even if empty; e.g. a two-module type with module 1 empty yields one entry and fails
            // the count check in ConfigurationSave.
            if (!String.IsNullOrEmpty(Module1SelectedItem))
                settings.Modules.Add(Module1SelectedItem);
            if (Utils.GetModelModules(SelectedDevice.DspType) > 1)//second module not null only for dsm
                settings.Modules.Add(Module2SelectedItem);

            return settings;
        }

        /// <summary>
        /// Applies settings through the public setters so every dependent list and flag refreshes;
        /// the order of steps matters.
        /// </summary>
        private void setDspSettings(DSPInitSettings settings)
        {
            // In outdated-firmware cases the setter ignores this value, so the loaded skip flag
            // does not take effect.
            SkipFirmwareUpdate = settings.SkipFirmwareUpdate;
            NotifyOfPropertyChange(() => SkipFirmwareUpdate);

            OnlyFirmwareUpdate = settings.OnlyFirmwareUpdate;
            
            // Model is looked up by unique id among all known models, giving null when the id is
            // unknown; the model setter may prefill modules, which the loaded module values then
            // overwrite.
            SelectedAvailableModel = SettingsManager.Istance.GetKnownModels().FirstOrDefault(p => p.UniqueId == settings.ModelUniqueID);
            
            SelectedAvailableFirmware = settings.Firmware;

            // Reads Modules by index, so the settings must hold as many module entries as the DSP
            // type has modules.
            if (Utils.GetModelModules(SelectedDevice.DspType) > 0)
            {
                Module1SelectedItem = settings.Modules[0];
                if (Utils.GetModelModules(SelectedDevice.DspType) > 1)
                {
                    Module2SelectedItem = settings.Modules[1];
                }
            }

            // Presets come after modules because each Module1SelectedItem set rebuilds the preset
            // slots and would discard earlier picks; slots are filled in order and there are four
            // after loadPresets.
            int i = 0;
            foreach (var p in settings.Presets)
            {
                Presets[i].SelectedPreset = p;
                i++;
            }

            // Set last so the PAM list already reflects the restored model.
            SelectedAvailableDefaultPam = settings.DefaultPam;
        }

        /// <summary>
        /// Loads from path only when the remote controller's settings file is configured and exists
        /// on disk; returns false otherwise or when loading fails.
        /// </summary>
        private bool loadConfigurationFromFile(string path)
        {
            DSPInitSettings settings;
            if (!string.IsNullOrWhiteSpace(RemoteControllerContext.Istance.SettingsFile) &&
                File.Exists(RemoteControllerContext.Istance.SettingsFile) &&
                DSPInitContext.Instance.LoadSettings(PowersoftModels, SelectedDevice.DspType, path, out settings))
            {
                setDspSettings(settings);
                return true;
            }
            return false;
        }

        public void ConfigurationLoad()
        {
            var dialog = new OpenFileDialog
            {
                Filter = LocalizationManager.GetResource<string>(Helper.LocalizationSource, @"OEM_InitializationSelectionSaveSettingsFileFilter"),
                Title = LocalizationManager.GetResource<string>(Helper.LocalizationSource, @"OEM_InitializationSelectionLoadSettingsFileTitle"),
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = false,
                ValidateNames = true,
            };
            var result = dialog.ShowDialog();

            // ShowDialog returns a nullable bool; only an explicit true means a file was picked.
            if (result != null && result.Value)
            {
                DSPInitSettings settings = new DSPInitSettings();
                // LoadSettings also checks the file against PowersoftModels and the device's DSP
                // type; a false result means nothing is applied.
                if (DSPInitContext.Instance.LoadSettings(PowersoftModels, SelectedDevice.DspType,dialog.FileName, out settings))
                {
                    setDspSettings(settings);
                }
                else
                {
                    IoC.Get<IWindowManagerEx>().ShowMessageBox(this, @"The selected file is either invalid or is not referring to the selected model. Please select a new one and try again.", @"Load model", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public void ConfigurationSave()
        {
            var settings = getDspSettings();

            // Saving requires a model and a module list whose size matches the DSP type's module
            // count, e.g. 2 entries for a two-module type.
            if (settings.ModelUniqueID != null && settings.Modules.Count == Utils.GetModelModules(SelectedDevice.DspType))
            {
                var dialog = new SaveFileDialog
                {
                    Filter = LocalizationManager.GetResource<string>(Helper.LocalizationSource, @"OEM_InitializationSelectionSaveSettingsFileFilter"),
                    Title =
                        LocalizationManager.GetResource<string>(Helper.LocalizationSource, @"OEM_InitializationSelectionSaveSettingsFileTitle"),
                    ValidateNames = true,
                };
                var result = dialog.ShowDialog();
                if (result != null && result.Value)
                {
                    DSPInitContext.Instance.SaveSettings(PowersoftModels, settings, SelectedDevice.DspType, dialog.FileName);

                }
            }
            else{
                IoC.Get<IWindowManagerEx>().ShowMessageBox(this, $"Please select a valid module and try again.", "Configuration Save", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Stores the settings in the shared session for the next panes, writes them to the session
        /// folder so OnActivate can restore them when the user returns, then advances the wizard.
        /// </summary>
        public void Next()
        {
            DSPInitContext.Instance.Session.CurrentSettings = this.getDspSettings();
            DSPInitContext.Instance.Session.DeviceSerialNumber = SerialNumber;

            //store settings
            string path = Path.Combine(m_sessionPath, SelectedDevice.ModelId);
            DSPInitContext.Instance.SaveSettings(PowersoftModels, DSPInitContext.Instance.Session.CurrentSettings, SelectedDevice.DspType, path);

            ((RootShellPaneViewModel) Root).MoveNext();
        }


        /// <summary>
        /// Re-read whenever any input changes; the Next button and the remote-controller
        /// auto-advance both depend on it.
        /// </summary>
        public bool CanNext
        {
            get
            {
                // Firmware-only mode needs just a firmware choice.
                if (OnlyFirmwareUpdate)
                {
                    if (!String.IsNullOrEmpty(SelectedAvailableFirmware))
                    {
                        return true;
                    }
                }
                else
                {
                    var models = Utils.GetModelModules(SelectedDevice.DspType);

                    bool isValidSerial = this.isValidSerial(SelectedDevice.DspType,SerialNumber);

                    bool modelNotNull = (SelectedAvailableModel != null);

                    bool firmwareCanContinue = !String.IsNullOrEmpty(SelectedAvailableFirmware) || SkipFirmwareUpdate;

                    // A DSP type with zero modules needs no module 1; with one module only module
                    // 1 is required; with two both slots must be filled.
                    bool module1DontNeedSelection = (models == 0) || !String.IsNullOrEmpty(Module1SelectedItem);

                    bool module2DontNeedSelection = (models <= 1) || !String.IsNullOrEmpty(Module2SelectedItem);

                    // Presets block progress only for DSP types that use presets, with standard
                    // models, while any of the four slots is empty.
                    bool presetCanContinue =
                        !Utils.HavePresets(SelectedDevice.DspType) || m_Presets.Count(p => String.IsNullOrEmpty(p.SelectedPreset)) == 0 ||
                        !PowersoftModels;

                    // Likewise a default PAM is required only for DSP types that have one and only
                    // with standard models.
                    bool defaultPamCanContinue = !Utils.HaveDefaultPam(SelectedDevice.DspType) ||
                                                 !string.IsNullOrEmpty(SelectedAvailableDefaultPam) ||
                                                 !PowersoftModels;

                    if (isValidSerial && 
                        modelNotNull && 
                        firmwareCanContinue &&
                        module1DontNeedSelection && 
                        module2DontNeedSelection && 
                        presetCanContinue && 
                        defaultPamCanContinue)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// An empty serial is always invalid; IPAL and M_DRIVE serials must pass IPALSerial's
        /// format check, and every other listed type accepts any non-empty text.
        /// </summary>
        private bool isValidSerial(DspType dspType, string serial)
        {
            if (string.IsNullOrEmpty(serial))
                return false;

            switch (dspType)
            {
                case (DspType.DSPA):    case (DspType.DSPB):
                case (DspType.DSPC):    case (DspType.DSPD):
                case (DspType.ADAU):    case (DspType.DSPL):
                case (DspType.FLEXA):
                    return true;
                case (DspType.IPAL):    case (DspType.M_DRIVE):
                    return IPALSerial.IsValid(serial);
                // An unlisted DSP type throws rather than returning a result, and since CanNext
                // calls this, reading CanNext throws too.
                default:
                    throw new ArgumentOutOfRangeException(nameof(dspType), dspType, null);
            }
        }

        /// <summary>
        /// Rebuilds the preset slots from the device's DSP type and module 1, detaching handlers
        /// from the old slots first so discarded presets no longer raise CanNext.
        /// </summary>
        private void loadPresets()
        {
            foreach (var p in m_Presets)
            {
                p.PropertyChanged -= this.preset_PropertyChanged;
            }

            m_Presets.Clear();

            if (SelectedDevice != null)
            {
                ModuleData module = null;
                // When a model is chosen, module 1 supplies both the preset name filter and the
                // module type that AvailableModules2 filters by.
                if (SelectedDevice != null && SelectedAvailableModel != null)
                {
                    module = SettingsManager.Istance.GetModule(SelectedDevice.DspType, SelectedAvailableModel.Name, Module1SelectedItem);
                    m_SelectedModuleType = module.ModuleType;
                }
                var filter = "";
                if (module != null)
                    filter = module.FilterPresetByName;

                // An empty filter is passed when no model is chosen, so all preset files for the
                // DSP type are offered.
                var presets = SettingsManager.Istance.GetPresetFiles(SelectedDevice.DspType, filter);

                // Always four slots, each offering the same preset list; any selections made
                // before the rebuild are lost.
                for (var i = 0; i < 4; i++)
                {
                    var preset = new Preset() {PresetLabel = PresetsPresetLabel(i) };
                    preset.AvailablePresets.AddRange(presets);
                    preset.PropertyChanged += this.preset_PropertyChanged;
                    m_Presets.Add(preset);
                }
            }

            // Raised even when no device is set, so the view drops the old slots.
            NotifyOfPropertyChange(() => Presets);
        }

        /// <summary>
        /// Preset pickers are shown only for DSP types that use presets and with standard models;
        /// this reads m_selectedDevice directly.
        /// </summary>
        public Visibility PresetVisibility
        {
            get { return (Utils.HavePresets(m_selectedDevice.DspType)&& PowersoftModels) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility PamVisibility
        {
            get { return Utils.HaveDefaultPam(m_selectedDevice.DspType) && PowersoftModels ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Forwards slot selection changes so CanNext can enable Next once every slot has a preset.
        /// </summary>
        private void preset_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == @"SelectedPreset")
            {
                NotifyOfPropertyChange(() => CanNext);
            }
        }

        public void ImportFirmware()
        {
            var dialog = new OpenFileDialog();
            var strFilter = LocalizationManager.GetResource<string>(Helper.LocalizationSource,
                    @"OEM_InitializationSelectionImportFirmwareFileFilter");
            // For M_DRIVE and IPAL each wildcard in the localized filter gets a file-name prefix,
            // so only files starting with that prefix are listed.
            if (m_selectedDevice.DspType == DspType.M_DRIVE)
                strFilter = strFilter.Replace("*", "M-Drive*");
            else if (m_selectedDevice.DspType == DspType.IPAL)
                strFilter = strFilter.Replace("*", "Ipal*");
                   
            dialog.Filter = strFilter;

            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            dialog.Multiselect = false;
            dialog.Title =
                LocalizationManager.GetResource<string>(Helper.LocalizationSource,
                    @"OEM_InitializationSelectionImportFirmwareFileTitle");
            dialog.ValidateNames = true;
            var result = dialog.ShowDialog();
            if (result != null && result.Value)
            {

                string sourcePath = dialog.FileName;
                string destinationPath = Path.Combine(SettingsManager.Istance.GetFirmwarePath(SelectedDevice.DspType), Path.GetFileName(dialog.FileName));

                // Picking a file already in the firmware folder needs no copy; a copy onto itself
                // is skipped.
                if (sourcePath == destinationPath)
                    return;
                try
                {
                    // Overwrites a firmware file of the same name in the device's firmware folder.
                    File.Copy(dialog.FileName, destinationPath, true);
                }
                catch (Exception e)
                {
                    IoC.Get<IWindowManagerEx>().ShowMessageBox(this, $"The selected firmware could not be imported: {e.Message}", @"Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Raised even after a failed copy, so the list matches what is on disk.
                NotifyOfPropertyChange(() => AvailableFirmwares);
            }
        }

        public void ImportPreset()
        {
            var dialog = new OpenFileDialog
            {
                Filter = LocalizationManager.GetResource<string>(Helper.LocalizationSource, @"OEM_InitializationSelectionImportPresetFileFilter"),
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = false,
                Title = LocalizationManager.GetResource<string>(Helper.LocalizationSource, @"OEM_InitializationSelectionImportPresetFileTitle"),
                ValidateNames = true,
            };
            var result = dialog.ShowDialog();
            if (result != null && result.Value)
            {
                // The imported preset goes into the DSP type's preset folder, overwriting a file
                // of the same name.
                string destinationPath = Path.Combine(SettingsManager.Istance.GetPresetPath(SelectedDevice.DspType), Path.GetFileName(dialog.FileName));
                File.Copy(dialog.FileName, destinationPath, true);
                // Rebuilding gives every slot the new preset but also clears current slot
                // selections.
                loadPresets();
            }
        }

        /// <summary>
        /// Creates a throwaway entity of the selected model and accepts the PAM when that entity
        /// offers no status validation; otherwise the PAM is imported and its status must pass the
        /// entity's base check.
        /// </summary>
        private bool isThisPamValidPerCurrentEntity(string path)
        {
            var entity = m_Host.AudioSystem.ModelManager.GetModel(SelectedAvailableModel.UniqueId).CreateEntity(Guid.NewGuid()) as ISupportBaseStatusValidation;
            if (entity == null) return true;

            AudioSystemStatusEntity status;
            ArmoniaPamHelper.Import(path, out status);

            // An import that yields no status counts as incompatible.
            return status != null && entity.CheckBaseStatusData(status.Status) == BaseStatusData.OK ;
        }

        public void ImportPam()
        {
            var dialog = new OpenFileDialog
            {
                Filter =
                    LocalizationManager.GetResource<string>(Helper.LocalizationSource,
                        @"OEM_InitializationSelectionImportPamFileFilter"),
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = false,
                Title =
                    LocalizationManager.GetResource<string>(Helper.LocalizationSource, @"OEM_InitializationSelectionImportPamFileTitle"),
                ValidateNames = true
            };
            var result = dialog.ShowDialog();
            if (result != null && result.Value)
            {
                // Destination is the model's own PAM folder, found by its unique id and the
                // device's DSP type.
                string destinationPath = Path.Combine(
                    SettingsManager.Istance.GetPamPath(true, SelectedAvailableModel.UniqueId, SelectedDevice.DspType),
                    Path.GetFileName(dialog.FileName));
                // Validation runs on the source file before copying, so an incompatible PAM never
                // reaches the model folder.
                if (!this.isThisPamValidPerCurrentEntity(dialog.FileName))
                {
                    IoC.Get<IWindowManagerEx>().ShowMessageBox(this, @"The selected preset is not compatible with the custom model you are initializing. Please select a preset of the same Dsp type or of the same Serie.", @"Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                File.Copy(dialog.FileName, destinationPath, true);

                // The list is re-read first so the new file name can be found in it and selected.
                NotifyOfPropertyChange(() => AvailableDefaultPams);
                var selectedFileName = Path.GetFileNameWithoutExtension(dialog.FileName);
                // Written to the backing field, bypassing the setter's equality check; the
                // notifications the setter would raise are sent by hand below. Stays null if the
                // name is not in the refreshed list.
                m_SelectedAvailableDefaultPam =
                    AvailableDefaultPams.Where(pamFile => pamFile == selectedFileName).FirstOrDefault();
                NotifyOfPropertyChange(() => SelectedAvailableDefaultPam);
                NotifyOfPropertyChange(() => ShowPamDetails);
                NotifyOfPropertyChange(() => PamDetails);

                NotifyOfPropertyChange(() => CanNext);
            }
        }

        /// <summary>
        /// Runs each time the pane is shown: sets labels and caption, restores a saved session,
        /// enforces firmware updates and drives the remote-controlled flow.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            var label = string.Empty;
            if (PowersoftModels)
            {
                label = @"Powersoft ";

                this.SetLocalized(x => x.SettingsModelLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionSettingsModelLabel");
                this.SetLocalized(x => x.SettingsSerialLabel, Helper.LocalizationSource, @"OEM_InitializationSelectionSettingsSerialLabel");
            }
            else
            {
                // Custom models use fixed English labels instead of localized ones.
                SettingsModelLabel = "Product Name";
                SettingsSerialLabel = "Product Serial";

                label = @"Custom ";

                // With no custom model for this DSP type the pane cannot be used, so the user is
                // sent back after the message.
                if (!AvailableModels.Any())
                {
                    IoC.Get<IWindowManagerEx>().ShowMessageBox(this.FindParents<ParentShell>().FirstOrDefault(), @"There are not available custom models. First you need to create a new model.", @"Error", MessageBoxButton.OK, MessageBoxImage.Error);

                    Back();
                    return;
                }
            }

            NotifyOfPropertyChange(() => SettingsModelLabel);
            NotifyOfPropertyChange(() => SettingsSerialLabel);

            // Caption example: standard models on a DSPL device give "Powersoft Model
            // initializer-DSPL".
            label = label + @"Model initializer-" + this.m_dspType.ToString() ;

            var shell = this.FindParents<ParentShell>().FirstOrDefault();
            shell?.SetShellCaption(label);

            // Cleared on each activation; the setter ignores this when the firmware is outdated.
            SkipFirmwareUpdate = false;


            // Same path Next writes to, so returning to this pane restores the previous choices
            // for this device model.
            string path = Path.Combine(m_sessionPath, SelectedDevice.ModelId);
            bool restored = false;
            if (File.Exists(path))
            {
                try
                {
                    DSPInitSettings settings;
                    // Any failure while loading or applying the file is swallowed and leaves
                    // restored false, so the fields are reset below.
                    DSPInitContext.Instance.LoadSettings(PowersoftModels, SelectedDevice.DspType, path, out settings);
                    setDspSettings(settings);
                    restored = true;
                }
                catch
                {
                }
            }
            // Single-module types (and no device) use the localized module 1 label; all others use
            // a fixed channel-pair label.
            if ((SelectedDevice == null) || ( Utils.GetModelModules(SelectedDevice.DspType) == 1))
            {
                this.SetLocalized(x => x.SettingsModule1Label, Helper.LocalizationSource, @"OEM_InitializationSelectionSettingsModule1Label");
            }
            else
            {
                SettingsModule1Label = "Module CH1-CH2";
            }

            // Without a restored session the model and modules start empty; each set still
            // triggers its own notifications and preset rebuild.
            if (!restored)
            {
                SelectedAvailableModel = null;
                Module1SelectedItem = null;
                Module2SelectedItem = null;
            }

            // An outdated device gets a warning, the first available firmware preselected and the
            // forced flag set; in remote mode the warning and preselection are skipped.
            if (SelectedDevice.LatestSupportedFirmwareVersion > SelectedDevice.FirmwareVersion && !RemoteControllerContext.Istance.Enable)
            {
                IoC.Get<IWindowManagerEx>()
                    .ShowMessageBox(this.FindParents<ParentShell>().FirstOrDefault(), "Firmware out of date.\nUpdate forced during initialization.", @"Warning",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                SelectedAvailableFirmware = AvailableFirmwares.FirstOrDefault();
                ForceFirmwareUpdate = true;
            }

            //Auto session for remote controller
            if (RemoteControllerContext.Istance.Enable)
            {
                // The root pane must support remote control here, since it is cast without a
                // check.
                var source = (ISupportRemoteControl)Root;
                SerialNumber = RemoteControllerContext.Istance.Serial;
                // Auto-advances only when the settings load, every CanNext condition holds and the
                // device firmware needs no update.
                if (loadConfigurationFromFile(RemoteControllerContext.Istance.SettingsFile) && this.CanNext && SelectedDevice.LatestSupportedFirmwareVersion <= SelectedDevice.FirmwareVersion)
                {
                    this.Next();
                }
                else
                {
                    // Otherwise the remote side receives response code 1 with an error text and
                    // the wizard returns to its start pane.
                    source.UpdateResponse(1, "Settings are invalid");
                    source.Send(true);
                    ((RootShellPaneViewModel)Root).MoveHome();
                }
            }

        }

        /// <summary>
        /// Delegates navigation to the root pane; OnActivate also calls this when no custom models
        /// exist.
        /// </summary>
        public void Back()
        {
            ((RootShellPaneViewModel) Root).MoveBack();
        }
    }
}
