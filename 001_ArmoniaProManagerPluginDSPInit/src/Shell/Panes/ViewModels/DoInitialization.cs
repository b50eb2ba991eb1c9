/*
 * Drives the wizard step that initializes a device: it builds a queue of macro actions for the
 * selected device, runs it and reports the outcome. Play picks a builder by the device's DspType:
 * LOTO, TTM, Mezzo, FLEXA, or the generic InitMacros path, which branches further into
 * initAdauBased, initSharcBased and initIpalMdrive. Each builder resets the audio system, fills
 * one Macro and subscribes OnMacroPropertyChanged. That handler mirrors macro progress into
 * Actions and SelectedAction, starts a second macro after the first completes, and finally sets
 * OperationEnded and Status. Setting Status triggers onStatusChanged, which may play a sound and,
 * under remote control, send a response and navigate Home; the audio system probe stays paused
 * from Play until OperationEnded becomes true.
 */
using ArmoniaProManager.Plugin.DSPInit.Actions;
using ArmoniaProManager.Plugin.DSPInit.Actions.DSP4;
using ArmoniaProManager.Plugin.DSPInit.Actions.Flexa;
using ArmoniaProManager.Plugin.DSPInit.Actions.IPAL;
using ArmoniaProManager.Plugin.DSPInit.Actions.Loto;
using ArmoniaProManager.Plugin.DSPInit.Actions.SetDiscovery;
using ArmoniaProManager.Plugin.DSPInit.Actions.SetFirmware;
using ArmoniaProManager.Plugin.DSPInit.Actions.SetMute;
using ArmoniaProManager.Plugin.DSPInit.Actions.SetParameter;
using ArmoniaProManager.Plugin.DSPInit.Actions.SetPreset;
using ArmoniaProManager.Plugin.DSPInit.Actions.TTM;
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Device;
using ArmoniaProManager.Plugin.DSPInit.Model;
using ArmoniaProManager.Plugin.DSPInit.Properties;
using ArmoniaProManager.Plugin.DSPInit.RootShell;
using Caliburn.Micro;
using IPALProtocol.Commands;
using IPALProtocol.Commands.Mdrive.Base;
using Newtonsoft.Json;
using PowersoftSDK.ArmoniaProMan.Common;
using PowersoftSDK.ArmoniaProMan.Common.Helpers;
using PowersoftSDK.ArmoniaProMan.Common.Interfaces;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.Common;
using PowersoftSDK.Audio.Common.Adau;
using PowersoftSDK.Audio.Common.DSP4;
using PowersoftSDK.Audio.Common.DSP4.Commands;
using PowersoftSDK.Audio.Common.DSP4.Commands.Group;
using PowersoftSDK.Audio.Common.DSP4.Commands.Input;
using PowersoftSDK.Audio.Common.DSP4.Commands.Misc;
using PowersoftSDK.Audio.Common.DSP4.Commands.Output.Channel;
using PowersoftSDK.Audio.Common.DSP4.Commands.PreOutputEqualizerStruct.Set;
using PowersoftSDK.Audio.Common.Flexa.Mezzo;
using PowersoftSDK.Audio.Common.Interfaces;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Audio.Entities.Presets;
using PowersoftSDK.Audio.Entities.Status;
using PowersoftSDK.Audio.Models.DSP4;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Entities;
using PowersoftSDK.Entities.Firmware;
using PowersoftSDK.Extensions;
using PowersoftSDK.Globalization;
using PowersoftSDK.Macroing;
using PowersoftSDK.MVVM.Windows.Extensions;
using PowersoftSDK.Network;
using PowersoftSDK.UI.ViewModels.WizardShell;
using PowersoftSDK.UI.WizardShell;
using PowersoftSDK.Versioning;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Media;
using System.Text.RegularExpressions;
using System.Windows;
using ParameterInfo = PowersoftSDK.ArmoniaProMan.Common.Model.ParameterInfo;
using LogManager = PowersoftSDK.Diagnostics.Logging.LogManager;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels
{
    using static ArmoniaProManager.Plugin.DSPInit.Localization.Helper;

    /// <summary>
    /// Wizard pane that owns the initialization run; every device setting it uses is read from the
    /// shared DSPInitContext session through Configuration at the moment a builder runs.
    /// </summary>
    public class DoInitialization : WizardShellPane
    {
        #region Private Members

        /// <summary>
        /// Host whose AudioSystem is reset before each build, paused and resumed around a run, and
        /// passed to the actions that retarget, reload or update devices.
        /// </summary>
        private readonly IAudioPluginHost m_Host;
        /// <summary>
        /// Backing field for Status, changed only through the setter so onStatusChanged fires once
        /// per real transition.
        /// </summary>
        private InitializationStatus m_status;
        /// <summary>
        /// Flattened row list of every action in Macros; each builder clears it and the Actions
        /// getter refills it on the next read.
        /// </summary>
        private BindableCollection<Actions.ActionViewModel> m_Actions;
        /// <summary>
        /// Backing field for OperationEnded; its setter also resumes the audio system probe.
        /// </summary>
        private bool m_operationEnded;

        #endregion

        #region Private Properties
        /// <summary>
        /// Shared by all instances and loaded once by loadHallelujah; it is null when that load
        /// throws, and onStatusChanged checks for that before playing.
        /// </summary>
        private static readonly SoundPlayer m_soundPlayer = loadHallelujah();
        #endregion

        #region Public Properties

        /// <summary>
        /// Column and button captions bound by the view; the constructor fills each of them from
        /// the localization source.
        /// </summary>
        public string DeviceHeader { get; set; }
        public string ModelIdHeader { get; set; }
        public string CommunicationIdHeader { get; set; }
        public string ActionHeader { get; set; }
        public string StatusHeader { get; set; }
        public string RunLabel { get; set; }
        public string RetryLabel { get; set; }
        public string RemoteEntitiesButtonLabel { get; set; }
        public string HomeButtonLabel { get; set; }
        /// <summary>
        /// Progress while a run is being built and executed, then Success or Failed when it ends.
        /// </summary>
        public InitializationStatus Status
        {
            get
            {
                return m_status;
            }
            set
            {
                // Assigning the current value returns early, so neither the change notification
                // nor the sound and remote-control response in onStatusChanged repeat.
                if (m_status == value)
                {
                    return;
                }

                m_status = value;
                NotifyOfPropertyChange(() => Status);
                // The side effects (sound, remote response, navigation) run only after the
                // property change has been raised.
                onStatusChanged();
            }
        }

        public BindableCollection<Actions.ActionViewModel> Actions
        {
            get
            {
                // Rebuilds only when empty: the builders clear m_Actions, so the first read after
                // a new build walks Macros in list order and wraps each of their actions, giving
                // one row per action across all macros; later reads return the same rows.
                if (0 == m_Actions.Count)
                {
                    foreach (var macro in Macros)
                    {
                        foreach (var action in macro.Actions)
                        {
                            m_Actions.Add(new Actions.ActionViewModel(macro, action, null));
                        }
                    }
                }

                return m_Actions;
            }
        }

        /// <summary>
        /// Row of the action currently in the Running state; OnMacroPropertyChanged reassigns it on
        /// every macro change, and it is null when no action is running.
        /// </summary>
        public Actions.ActionViewModel SelectedAction
        {
            get; set;
        }

        /// <summary>
        /// Macros run in list order: index 0 is started by Play, and index 1, when present, is
        /// started by OnMacroPropertyChanged after index 0 completes.
        /// </summary>
        public List<Macro> Macros { get; private set; }

        /// <summary>
        /// Read from the singleton session on every access, so each builder sees the device and
        /// settings that are current when Play runs.
        /// </summary>
        public DSPInitActiveSession Configuration
        {
            get { return DSPInitContext.Instance.Session; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The origin pane is kept so GetNextMoveWizardPane can walk three levels up the chain of
        /// origins.
        /// </summary>
        public DoInitialization(WizardShellPane origin, IAudioPluginHost host) : base(new Guid("{05BAA231-DF30-4549-A162-75B2B2DE3A24}"))
        {
            Origin = origin;
            m_Host = host;
            m_Actions = new BindableCollection<Actions.ActionViewModel>();
            SelectedAction = null;
            // Macros starts empty, which makes the first OnActivate call Play.
            Macros = new List<Macro>();

            this.SetLocalized(x => x.DeviceHeader, LocalizationSource, "DoInitialization_DeviceHeaderLabel");
            this.SetLocalized(x => x.ModelIdHeader, LocalizationSource, "DoInitialization_ModelIdHeaderLabel");
            this.SetLocalized(x => x.CommunicationIdHeader, LocalizationSource, "DoInitialization_CommunicationIdHeaderLabel");
            this.SetLocalized(x => x.ActionHeader, LocalizationSource, "DoInitialization_ActionHeaderLabel");
            this.SetLocalized(x => x.StatusHeader, LocalizationSource, "DoInitialization_StatusHeaderLabel");
            this.SetLocalized(x => x.RunLabel, LocalizationSource, "DoInitialization_RunHeaderLabel");
            this.SetLocalized(x => x.RetryLabel, LocalizationSource, "DoInitialization_RetryLabel");
            this.SetLocalized(x => x.RemoteEntitiesButtonLabel, LocalizationSource, "DoInitialization_RemoteEntitiesButtonLabel");
            this.SetLocalized(x => x.HomeButtonLabel, LocalizationSource, "DoInitialization_HomeButtonLabel");
        }
        #endregion

        //*********************************************************************
        #region Protected Methods
        //*********************************************************************

        protected override void OnActivate()
        {
            // A run starts automatically only when no macros exist, that is on first activation or
            // after Home or RemoteEntities cleared them; reactivating while macros are still
            // present keeps the previous run and its results.
            base.OnActivate();

            if (Macros.Count == 0)
                Play();

            // Shows the in-progress message on the nearest enclosing Shell, if the pane is hosted
            // in one.
            var shell = this.FindParents<PowersoftSDK.UI.ViewModels.Shell.Shell>().FirstOrDefault();
            if (null != shell)
            {
                shell.Message = LocalizationManager.GetResource<string>(LocalizationSource, "DoInitialization_ExecutionInProgressMessageLabel");
            }

            OperationEnded = false;
            // Refresh raises change notifications for every property, so the localized labels and
            // both lists are read again.
            Refresh();
        }
        #endregion

        #region private members

        /// <summary>
        /// Pads the text on the right with NUL characters to 50 characters, e.g. "abc" becomes
        /// "abc" followed by 47 NULs; text that is already 50 characters or longer comes back
        /// unchanged.
        /// </summary>
        private string PadToLength(string discoveryString)
        {
            return discoveryString.PadRight(50, '\0');
        }

        /// <summary>
        /// Builds a single macro for TTM devices: connect, an optional firmware download and
        /// update, then, unless only the firmware is updated, reset, manufacturer, default name,
        /// reboot and retarget, an optional speaker library, and an optional splash followed by a
        /// second reboot wait. It returns false without adding a macro when the model is not
        /// TTMModelData, and Play treats that as a failure.
        /// </summary>
        private bool InitTTMMacros()
        {
            // Clearing the rows makes the Actions getter rebuild them from the new macro.
            m_Actions.Clear();
            m_Host.AudioSystem.Reset();

            var macro = new Macro(Configuration.SelectedDevice.Entity);
            List<MacroAction> actions = new List<MacroAction>();
            actions.Add(new Actions.Loto.ConnectToDeviceMacroAction(Configuration.SelectedDevice));

            // The firmware step runs when OnlyFirmwareUpdate is set, even if SkipFirmwareUpdate is
            // also set, or when skipping was not requested; with no FirmwareInfo the step is left
            // out without notice.
            if (Configuration.CurrentSettings.OnlyFirmwareUpdate || !Configuration.CurrentSettings.SkipFirmwareUpdate)
            {
                if (null != Configuration.CurrentSettings.FirmwareInfo)
                {
                    var firmwarePath = SettingsManager.Istance.GetFirmwarePath(Configuration.SelectedDevice.DspType);
                    // The firmware folder for the device's DspType is created on demand so the
                    // file has a place to land.
                    if (!Directory.Exists(firmwarePath)) Directory.CreateDirectory(firmwarePath);

                    // Only the file-name part of the Uri is kept, e.g. a Uri ending in
                    // "/fw/abc.bin" gives "abc.bin" inside the firmware folder; that path is both
                    // the download target and the update source.
                    string  firmwareFileName= Path.Combine(firmwarePath, Path.GetFileName(Configuration.CurrentSettings.FirmwareInfo.Uri));

                    // Offline firmware is expected to be at firmwareFileName already, so only the
                    // update action is queued.
                    if (!Configuration.CurrentSettings.FirmwareInfo.Offline)
                    {
                        actions.Add(new Actions.DownloadFileMacroAction(Configuration.SelectedDevice, Configuration.CurrentSettings.FirmwareInfo.Uri, firmwareFileName));
                    }
                    actions.Add(new UpdateFlexaFirmwareMacroAction(Configuration.SelectedDevice, m_Host.AudioSystem, Configuration.CurrentSettings.FirmwareInfo, firmwareFileName));
                }
            }

            if (!Configuration.CurrentSettings.OnlyFirmwareUpdate)
            {
                // The cast yields null both for an unknown ModelUniqueID and for a model of
                // another kind, and in either case the build aborts.
                var modelData = SettingsManager.Istance.GetKnownModels().FirstOrDefault(p => p.UniqueId == Configuration.CurrentSettings.ModelUniqueID) as TTMModelData;
                if (modelData == null)
                    return false;

                //------------------------------------------
                // reset to factory default
                actions.Add(new ResetTTMModelMacroAction(Configuration.SelectedDevice));

                // set manufacturer
                actions.Add(new SetTTMOEMManufacturerMacroAction(Configuration.SelectedDevice, IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.ManufacturerCode.ToLower(), modelData));

                // set default name
                actions.Add(new SetFlexaDefaultNameMacroAction(Configuration.SelectedDevice, modelData));

                //------------------------------------------
                // reboot device
                actions.Add(new RebootDeviceMacroAction(Configuration.SelectedDevice));
                // Waits for the device to come back after the reboot and then retargets the remote
                // entity for the actions that follow.
                actions.Add(new WaitDeviceRebootMacroAction(m_Host, Configuration.SelectedDevice, 0, 90000));
                actions.Add(new RetargetRemoteEntityMacroAction(Configuration.SelectedDevice, m_Host.AudioSystem));

                if (modelData.LoadSpeakerPresetLibrary)
                {
                    actions.Add(new LoadSpeakerLibraryOnBoardMacroAction(Configuration.SelectedDevice, modelData));
                }

                // load splash screen
                if (!string.IsNullOrWhiteSpace(modelData.FirmwareDisplaySplashScreen))
                {
                    actions.Add(new LoadTTMSplashMacroAction(Configuration.SelectedDevice, modelData));
                    // Loading the splash is followed by another reboot wait and retarget, with a
                    // larger wait value than the first one.
                    actions.Add(new WaitDeviceRebootMacroAction(m_Host, Configuration.SelectedDevice, 0, 105000));
                    actions.Add(new RetargetRemoteEntityMacroAction(Configuration.SelectedDevice, m_Host.AudioSystem));
                }
            }

            // Import loads the composed list into the macro; the subscription lets
            // OnMacroPropertyChanged track the run, and clearMacros removes it again.
            macro.Import(actions.ToArray());
            macro.PropertyChanged += OnMacroPropertyChanged;
            Macros.Add(macro);

            return true;
        }

        /// <summary>
        /// Builds a one-step macro for Mezzo devices that only sets the lower-cased manufacturer
        /// code together with the model data; it has no connect, reset or reboot step and fails
        /// when the model is not MezzoModelData.
        /// </summary>
        private bool InitMezzoMacros()
        {
            m_Actions.Clear();
            m_Host.AudioSystem.Reset();

            var modelData = SettingsManager.Istance.GetKnownModels().FirstOrDefault(p => p.UniqueId == Configuration.CurrentSettings.ModelUniqueID) as MezzoModelData;
            if (modelData == null)
                return false;

            var macro = new Macro(Configuration.SelectedDevice.Entity);
            List<MacroAction> actions = new List<MacroAction>();

            // set manufacturer
            actions.Add(new SetManufacturerMacroAction(Configuration.SelectedDevice, IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.ManufacturerCode.ToLower(), modelData));

            macro.Import(actions.ToArray());
            macro.PropertyChanged += OnMacroPropertyChanged;
            Macros.Add(macro);

            return true;
        }

        /// <summary>
        /// Builds the FLEXA sequence: connect, reset the model, set the manufacturer and reboot.
        /// Unlike the other builders it has no firmware branch and no check on the model lookup, so
        /// it returns true every time.
        /// </summary>
        private bool InitFlexaMacros()
        {
            m_Actions.Clear();
            m_Host.AudioSystem.Reset();

            var modelData = SettingsManager.Istance.GetKnownModels().FirstOrDefault(p => p.UniqueId == Configuration.CurrentSettings.ModelUniqueID);

            var macro = new Macro(Configuration.SelectedDevice.Entity);
            List<MacroAction> actions = new List<MacroAction>();

            actions.Add(new Actions.Loto.ConnectToDeviceMacroAction(Configuration.SelectedDevice));
            actions.Add(new ResetModelMacroAction(Configuration.SelectedDevice));

            actions.Add(new SetFlexaManufacturerMacroAction(Configuration.SelectedDevice, IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.ManufacturerCode.ToLower(), modelData));

            actions.Add(new RebootDeviceMacroAction(Configuration.SelectedDevice));

            macro.Import(actions.ToArray());
            macro.PropertyChanged += OnMacroPropertyChanged;
            Macros.Add(macro);

            return true;
        }


        /// <summary>
        /// Builds the LOTO sequence. The firmware part works as in the TTM builder. Configuration
        /// then forks on PowersoftModel: one branch generates a custom model, exports a default
        /// PAM, configures the device and loads the PAM; the other requires LotoModelData and
        /// configures with it, sets the OEM manufacturer and serial, optionally loads a splash, and
        /// loads the ASPK library and its revision. Both branches end with a factory-default reset
        /// and a reboot.
        /// </summary>
        private bool InitLotoMacros()
        {
            // get macros foreach channel

            m_Actions.Clear();
            List<MacroAction> actions = null;

            m_Host.AudioSystem.Reset();

            var modelData = SettingsManager.Istance.GetKnownModels().FirstOrDefault(p => p.UniqueId == Configuration.CurrentSettings.ModelUniqueID);

            var macro = new Macro(Configuration.SelectedDevice.Entity);
            actions = new List<MacroAction>();

            actions.Add(new Actions.Loto.ConnectToDeviceMacroAction(Configuration.SelectedDevice));

            if (Configuration.CurrentSettings.OnlyFirmwareUpdate || !Configuration.CurrentSettings.SkipFirmwareUpdate)
            {
                if (null != Configuration.CurrentSettings.FirmwareInfo)
                {
                    var firmwarePath = SettingsManager.Istance.GetFirmwarePath(Configuration.SelectedDevice.DspType);
                    if (!Directory.Exists(firmwarePath)) Directory.CreateDirectory(firmwarePath);

                    string firmwareFileName = Path.Combine(firmwarePath, Path.GetFileName(Configuration.CurrentSettings.FirmwareInfo.Uri));

                    if (!Configuration.CurrentSettings.FirmwareInfo.Offline)
                    {
                        actions.Add(new Actions.DownloadFileMacroAction(Configuration.SelectedDevice, Configuration.CurrentSettings.FirmwareInfo.Uri, firmwareFileName));
                    }
                    actions.Add(new UpdateFlexaFirmwareMacroAction(Configuration.SelectedDevice, m_Host.AudioSystem, Configuration.CurrentSettings.FirmwareInfo, firmwareFileName));
                }
            }

            if (!Configuration.CurrentSettings.OnlyFirmwareUpdate)
            {
                actions.Add(new ResetModelMacroAction(Configuration.SelectedDevice));

                if (Configuration.PowersoftModel)
                {
                    // The model identifier passed depends on whether the selected device reports
                    // IsDante.
                    actions.Add(new GenerateCustomModelMacroAction(Configuration.SelectedDevice, Configuration.CurrentSettings.ModelUniqueID, Configuration.SelectedDevice.IsDante ? "DLPX" : "DLPX_ND", "LotoPx Series"));
                    actions.Add(new ExportLotoDefaultPamMacroAction(Configuration.SelectedDevice, Configuration.CurrentSettings.ModelUniqueID, Configuration.CurrentSettings.OutConfigurationsDetailed, Configuration.CurrentSettings.GlobalSensitivity));
                }

                if (Configuration.PowersoftModel)
                {
                    actions.Add(new ConfigureDeviceMacroAction(Configuration.SelectedDevice, Configuration.CurrentSettings, null));
                    actions.Add(new LoadPamIntoDeviceMacroAction(Configuration.SelectedDevice));
                }
                else
                {
                    var customModelData = modelData as LotoModelData;
                    // Returns false before anything is added to Macros, so Play reports a failure.
                    if (customModelData == null)
                        return false;

                    actions.Add(new ConfigureDeviceMacroAction(Configuration.SelectedDevice, Configuration.CurrentSettings, customModelData));

                    actions.Add(new SetOEMManufacturerMacroAction(Configuration.SelectedDevice, IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.ManufacturerCode.ToLower(), Configuration.SelectedDevice.Serial, customModelData));

                    // load splash screen
                    if (!string.IsNullOrWhiteSpace(customModelData.FirmwareDisplaySplashScreen))
                    {
                        actions.Add(new LoadLotoSplashMacroAction(Configuration.SelectedDevice, customModelData));
                    }

                    actions.Add(new LoadASPKsIntoDeviceMacroAction(Configuration.SelectedDevice, customModelData));
                    actions.Add(new SetASPKLibraryVersionMacroAction(Configuration.SelectedDevice, customModelData.ASPKLibraryRevision));
                }
                

                // Both configuration branches finish with a reset-to-factory-default command
                // followed by a reboot.
                actions.Add(new SendResetToFactoryDefaultMacroAction(Configuration.SelectedDevice));
                actions.Add(new RebootDeviceMacroAction(Configuration.SelectedDevice));
                
            }

            macro.Import(actions.ToArray());
            macro.PropertyChanged += OnMacroPropertyChanged;
            Macros.Add(macro);
            
            return true;
        }

        /// <summary>
        /// Generic builder for the remaining DspTypes. It composes the main macro from an optional
        /// firmware update, a spare-area check, and naming and identification strings, then hands
        /// the type-specific part to initAdauBased, initSharcBased or initIpalMdrive, which append
        /// to the same actions list by ref.
        /// </summary>
        private bool InitMacros()
        {
            // get macros foreach channel

            m_Actions.Clear();
            List<MacroAction> actions = null;

            m_Host.AudioSystem.Reset();

            var modelData = SettingsManager.Istance.GetKnownModels().FirstOrDefault(p => p.UniqueId == Configuration.CurrentSettings.ModelUniqueID);

            var macro = new Macro(Configuration.SelectedDevice.Entity);
            actions = new List<MacroAction>();

            Macro customMacro = null;

            DspType targetDspType = Configuration.SelectedDevice.DspType;

            // Play routes FLEXA, TTM, Mezzo and LOTO to their own builders; if those types reach
            // this method anyway, they get no firmware step here.
            if ((targetDspType != DspType.FLEXA) &&
                (targetDspType != DspType.TTM) &&
                (targetDspType != DspType.Mezzo) &&
                (targetDspType != DspType.LOTO))
            {
                if (!Configuration.CurrentSettings.SkipFirmwareUpdate || Configuration.CurrentSettings.OnlyFirmwareUpdate)
                {
                    // update firmware
                    actions.Add(new SetFirmwareMacroAction(Configuration.SelectedDevice, 0, SettingsManager.Istance.GetFirmwareByteArray(Configuration.PowersoftModel, targetDspType, Configuration.CurrentSettings.Firmware)));

                    //wait for device reboot
                    switch (targetDspType)
                    {
                        // The reboot wait depends on the type: DSPL uses
                        // SharcUpdateFirmwareWaitTime and also gets the discovery service; IPAL
                        // and M_DRIVE use IpalMdriveUpdateFirmwareTime and then retarget the
                        // remote entity; every other type uses UpdateFirmwareWaitTime.
                        case DspType.DSPL:
                            actions.Add(new WaitDeviceRebootMacroAction(m_Host, Configuration.SelectedDevice, 0, Settings.Default.SharcUpdateFirmwareWaitTime, m_Host.AudioSystem.CommunicationManager.Discovery));
                            break;
                        case DspType.M_DRIVE:
                        case DspType.IPAL:
                            actions.Add(new WaitDeviceRebootMacroAction(m_Host, Configuration.SelectedDevice, 0, Settings.Default.IpalMdriveUpdateFirmwareTime));                            
                            actions.Add(new RetargetRemoteEntityMacroAction(Configuration.SelectedDevice, m_Host.AudioSystem));
                            break;
                        default:
                            actions.Add(new WaitDeviceRebootMacroAction(m_Host, Configuration.SelectedDevice, 0, Settings.Default.UpdateFirmwareWaitTime));
                            break;
                    }
                }
            }

            // spare area
            if ((targetDspType == DspType.M_DRIVE) || (targetDspType == DspType.IPAL))
            {
                // The spare-area validation is queued for IPAL and M_DRIVE even when only the
                // firmware is being updated.
                actions.Add(new ValidateSpareAreaMacroAction(Configuration.SelectedDevice));
            }

            //------------------------------------------
            if (!Configuration.CurrentSettings.OnlyFirmwareUpdate)
            {
                uint serialNumber = 0;
                // A serial that is empty or not an unsigned 32-bit number leaves the value at 0,
                // e.g. "00123" gives 123 while "A123" gives 0. The value then feeds the vendor
                // string and the type-specific serial commands.
                UInt32.TryParse(Configuration.DeviceSerialNumber, out serialNumber);

                if ((targetDspType == DspType.M_DRIVE) ||
                    (targetDspType == DspType.IPAL)) 
                {
                    if (!checkFwVersion(targetDspType, new Version(1, 7, 2, 0)))
                    {
                        MessageBox.Show("Firmware too old to configure the device");
                        return false;
                    }
                }

                //Configure Device load the selected pam ...
                string modelName, moduleUniqueId, baseOnIdentifier;

                // Only the first selected module names the device: its UniqueID feeds the based-on
                // identifier and its Name becomes the default device name.
                if (Configuration.CurrentSettings.Modules.Any())
                {
                    var module = Configuration.CurrentSettings.Modules[0];
                    var moduleInfo = SettingsManager.Istance.GetModule(targetDspType, modelData.Name, module);
                    moduleUniqueId = moduleInfo.UniqueID;
                    modelName = moduleInfo.Name;
                }
                else
                {
                    moduleUniqueId = "";
                    modelName = "";
                }

                if (Configuration.PowersoftModel)
                {
                    // With PowersoftModel the module name wins and the model name is the fallback;
                    // for custom models the model name is always used.
                    modelName = (string.IsNullOrEmpty(modelName) ? modelData.Name : modelName);
                }
                else
                {
                    modelName = modelData.Name;
                }

                // The based-on identifier is derived from the DSP type and the module id, which is
                // empty when no module was selected.
                baseOnIdentifier = Utils.GetBasedOnIdentifier(targetDspType, moduleUniqueId);

                if ((targetDspType != DspType.M_DRIVE) &&
                   (targetDspType != DspType.IPAL))
                {
                    // IPAL and M_DRIVE get no discovery string; the other types get one made of a
                    // fixed vendor text, the DSP type name and the based-on identifier.
                    actions.Add(new SetDiscoveryStringMacroAction(Configuration.SelectedDevice, 0, "Northwind", targetDspType.ToString(), baseOnIdentifier, ""));
                }

                // For custom models the remote entities are removed and discovered again before
                // the vendor string is written with the OEM company name, the DSP type name, the
                // model UniqueId and the serial.
                if (!Configuration.PowersoftModel)
                {
                    // remove all module that should not be there
                    actions.Add(new RemoveRemoteEntityMacroAction(Configuration.SelectedDevice, m_Host.AudioSystem));

                    // Configuration.Addresses[0] typically is 50, just discover it again...
                    actions.Add(new RetargetRemoteEntityMacroAction(Configuration.SelectedDevice, m_Host.AudioSystem));

                    actions.Add(new SetVendorStringMacroAction(Configuration.SelectedDevice, 0, IoC.Get<IOemLoginManager>().CurrentWorkspace.CompanyUserRole.BusinessCompany.CompanyName, targetDspType.ToString(), modelData.UniqueId, serialNumber.ToString()));
                }
                else
                {
                    // PowersoftModel devices get the fixed vendor text and the based-on identifier
                    // in place of the company and the model.
                    actions.Add(new SetVendorStringMacroAction(Configuration.SelectedDevice, 0, "Northwind", targetDspType.ToString(), baseOnIdentifier, serialNumber.ToString()));
                }

                actions.Add(new SetDeviceNameMacroAction(Configuration.SelectedDevice, modelName));

                // Each helper appends to the same list; a false return aborts the whole build, and
                // any DspType not listed throws ArgumentOutOfRangeException out of Play.
                switch (targetDspType)
                {
                    case DspType.Vega8:
                    case DspType.TesseractSpeaker:
                    case DspType.ADAU:
                    case DspType.EleonoraAes50:
                    case DspType.Ipal1DSP2:
                        if (!initAdauBased(serialNumber, ref actions, ref customMacro))
                            return false;
                        break;
                    case DspType.DSPL:
                        if (!initSharcBased(ref actions, ref customMacro))
                            return false;
                        break;
                    case DspType.M_DRIVE:
                    case DspType.IPAL:
                        if (!initIpalMdrive(serialNumber, ref actions, ref customMacro))
                            return false;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            macro.Import(actions.ToArray());
            macro.PropertyChanged += OnMacroPropertyChanged;
            Macros.Add(macro);

            // The second macro is kept only when a helper filled it with at least one action;
            // OnMacroPropertyChanged then starts it after the first one completes.
            if (customMacro != null && customMacro.Actions.Count > 0)
            {
                Macros.Add(customMacro);
            }

            return true;
        }

        /// <summary>
        /// Appends the IPAL and M_DRIVE steps: choose and validate a default PAM file, load it,
        /// unmute channel 1, write the serial, clear the modified flag, optionally force the preset
        /// name, then wait for the device to digest the PAM.
        /// </summary>
        private bool initIpalMdrive(uint serialNumber, ref List<MacroAction> actions, ref Macro customMacro)
        {
            var modelData = SettingsManager.Istance.GetKnownModels().FirstOrDefault(p => p.UniqueId == Configuration.CurrentSettings.ModelUniqueID);
            if (modelData == null)
                return false;

            // A DefaultPam chosen in settings gets ".pam" appended, e.g. "Club" gives "Club.pam";
            // otherwise the model's own DefaultPam is used as it stands.
            var defaultPam = string.IsNullOrEmpty(Configuration.CurrentSettings.DefaultPam) ? modelData.DefaultPam : (Configuration.CurrentSettings.DefaultPam + ".pam");

            string modelUniqueId;
            string basePath;

            // With no default PAM at all, the model it is BasedOn is searched for the first PAM
            // whose lower-cased name starts with "default". That name takes ".pam" when that file
            // exists in the base path and ".pam2" otherwise, e.g. "Default_A" becomes
            // "Default_A.pam2" when "Default_A.pam" is missing.
            if (string.IsNullOrEmpty(defaultPam))
            {
                modelUniqueId = modelData.BasedOn;
                basePath = SettingsManager.Istance.GetPamPath(true, modelUniqueId, modelData.DSPType);

                defaultPam = SettingsManager.Istance.GetPamFiles(modelData.DSPType, modelUniqueId).FirstOrDefault(x => x.ToLower().StartsWith("default"));
                if (string.IsNullOrEmpty(defaultPam))
                {
                    MessageBox.Show("Missing default pam file");
                    return false;
                }
                if (File.Exists(Path.Combine(basePath, defaultPam + ".pam")))
                {
                    defaultPam = defaultPam + ".pam";
                }
                else
                { // it's pam2
                    defaultPam = defaultPam + ".pam2";
                }
            }
            else
            {
                modelUniqueId = modelData.UniqueId;
                // An explicit PAM is looked up in the selected model's own folder, with
                // PowersoftModel as the first GetPamPath argument, while the based-on fallback
                // above always passes true.
                basePath = SettingsManager.Istance.GetPamPath(Configuration.PowersoftModel, modelUniqueId, modelData.DSPType);
            }

            var fileName = Path.Combine(basePath, defaultPam);
            if (!File.Exists(fileName))
            {
                MessageBox.Show("Missing file at " + fileName);
                return false;
            }

            AudioSystemStatusEntity status;
            // The file is parsed here as well as loaded later: a failed parse aborts the build
            // before any device action, and the parsed status supplies the preset name below.
            if (!ArmoniaPamHelper.Import(fileName, out status))
            {
                MessageBox.Show("Invalid PAM file at " + fileName);
                return false;
            }

            actions.Add(new LoadPamMacroAction(Configuration.SelectedDevice, m_Host.AudioSystem, fileName));

            actions.Add(new GenericCommandMacroAction<SetIpalMute>(Configuration.SelectedDevice, new SetIpalMute(PowersoftSDK.Audio.ChannelIdentifier.Channel_01, false, MutePriority.User), "Unmute device"));
            // The serial is sent as at least six zero-padded digits, e.g. 42 becomes "000042",
            // while a serial above 999999 keeps all its digits.
            actions.Add(new GenericCommandMacroAction<FixSerialCommand>(Configuration.SelectedDevice, new FixSerialCommand(serialNumber.ToString("D6")), "Set serial number"));
            actions.Add(new GenericCommandMacroAction<SetPresetModifiedCommand>(Configuration.SelectedDevice, new SetPresetModifiedCommand(false), "Reset modified status"));
            string presetName = "";
            var presetNameParam = "CurrentPresetName".ToLowerInvariant();
            object currentPresetName;
            // The registry's "FileName" entry takes precedence over the lower-cased
            // "currentpresetname" entry; when neither yields a non-blank value, no preset-name
            // command is queued.
            if (status.Status.Registry.TryGetValue("FileName", out currentPresetName))
            {
                presetName = $"{currentPresetName}";
            }
            else
            {
                object currentRuntimePresetName;
                if (status.Status.Registry.TryGetValue(presetNameParam, out currentRuntimePresetName))
                {
                    presetName = $"{currentRuntimePresetName}";
                }
            }

            if (!string.IsNullOrWhiteSpace(presetName))
            {
                actions.Add(new GenericCommandMacroAction<SetCurrentPresetNameCommand>(Configuration.SelectedDevice, new SetCurrentPresetNameCommand(presetName), "Force Preset Name"));
            }

            // aggiunta per aiutare il digest
            actions.Add(new WaitMacroAction(Configuration.SelectedDevice, 5000, "Digest pam"));

            return true;
        }

        /// <summary>
        /// Appends the steps for the types routed here, for module address 0 only: preset-load
        /// protection, mute, generic and module default parameters, cleared locking and unmute. It
        /// then queues either four stock presets or the model's EEPROM presets with their slot
        /// locks, and finally the preset activation.
        /// </summary>
        private bool initAdauBased(uint serialNumber, ref List<MacroAction> actions, ref Macro customMacro)
        {
            //------------------------------------------
            //for now we configure just channel 0
            uint moduleAddress = 0;
            var modelData = SettingsManager.Istance.GetKnownModels().FirstOrDefault(p => p.UniqueId == Configuration.CurrentSettings.ModelUniqueID);

            // check on how many channel we have...
            var firstModuleUniqueId = Configuration.CurrentSettings.Modules[(int) moduleAddress];
            // Module data for Modules[0]; the default parameters it carries are sent one by one
            // after the generic defaults.
            var moduleData = SettingsManager.Istance.GetModule(Configuration.SelectedDevice.DspType, modelData.Name, firstModuleUniqueId);

            // protect pam for channel
            actions.Add(new SetPresetLoadProtectionMacroAction(Configuration.SelectedDevice, moduleAddress, "2", "2", serialNumber, serialNumber));

            // mute device
            actions.Add(new SetMuteMacroAction(Configuration.SelectedDevice, moduleAddress, true));

            // set default parameters to default value
            CustomParameters parameters = new CustomParameters();
            // The generic defaults go out as one SetParametersMacroAction ahead of the module's
            // own defaults, so the module values are written last.
            parameters.SetDefaultParameters();

            actions.Add(new SetParametersMacroAction(Configuration.SelectedDevice, moduleAddress, parameters));
            foreach (var parameter in moduleData.DefaultParameters)
            {
                actions.Add(new SetParameterMacroAction(Configuration.SelectedDevice, moduleAddress, parameter));
            }

            // clear locking
            actions.Add(new SetSlotLockingMacroAction(Configuration.SelectedDevice, moduleAddress, "", 0x0000));

            // The mute set earlier brackets all parameter writes and the lock reset; the unmute is
            // queued only after them.
            actions.Add(new SetMuteMacroAction(Configuration.SelectedDevice, moduleAddress, false));

            if (Configuration.PowersoftModel)
            {
                // Stock path: Presets[0] to Presets[3] go to slots 0 to 3 with names trimmed by
                // UpdatePresetNameInBinary, and slot 0 is activated; Presets must therefore hold
                // at least four entries.
                for (int i = 0; i < 4; i++)
                {
                    var data = SettingsManager.Istance.GetPresetByteArray(Configuration.SelectedDevice.DspType, Configuration.CurrentSettings.Presets[i]);
                    var updatedName = UpdatePresetNameInBinary(data, Configuration.CurrentSettings.Presets[i], true);

                    actions.Add(new SetPresetLoadMacroAction(Configuration.SelectedDevice, moduleAddress, Convert.ToByte(i), data, updatedName));
                }

                actions.Add(new ActivatePresetMacroAction(Configuration.SelectedDevice, moduleAddress, Convert.ToByte(0)));

                
            }
            else
            {
                AudioSystemStatusEntity entity;

                // 0xFF means that no slot has been found yet; the first slot holding a preset
                // becomes the one activated.
                byte toActivateIndex = 0xFF;
                ushort locks = 0x0000;
                bool isLocked = false;

                for (int i = 0; i < 4; i++)
                {
                    isLocked = false;
                    // Missing or unnamed slots get no preset, but they still take part in the lock
                    // loop with isLocked false.
                    if (modelData.EEPromPresetsList[i] != null && !string.IsNullOrEmpty(modelData.EEPromPresetsList[i].PresetName))
                    {
                        if (!ArmoniaPamHelper.Import(Path.Combine(SettingsManager.Istance.GetPamPath(false, modelData.UniqueId, modelData.DSPType), modelData.EEPromPresetsList[i].PresetName), out entity))
                            return false;
                        isLocked = modelData.EEPromPresetsList[i].IsLocked;
                        object pamModule;
                        // The module binary is read from the PAM's "Module_0" registry entry; a
                        // missing entry or an unreadable PAM aborts the build.
                        if (!entity.Status.Registry.TryGetValue("Module_" + moduleAddress, out pamModule))
                            return false;
                        var data = ((byte[])pamModule).GetCopy();

                        // Custom preset names are the PAM file name without its extension and are
                        // not trimmed.
                        var updatedName = UpdatePresetNameInBinary(data, Path.GetFileNameWithoutExtension(modelData.EEPromPresetsList[i].PresetName), false);

                        if (toActivateIndex == 0xFF)
                            toActivateIndex = (byte) i;

                        actions.Add(new SetPresetLoadMacroAction(Configuration.SelectedDevice, moduleAddress, Convert.ToByte(i), data, updatedName));
                    }
                    // Each locked slot i sets bits i, i+4, i+8 and i+12 of the 16-bit mask, e.g.
                    // slot 1 locked gives 0x2222, and slots 0 and 1 locked give 0x3333.
                    for (int j = 0; j < 16; ++j)
                    {
                        if (j % 4 == i)
                        {
                            if (isLocked)
                                locks |= (ushort) (1 << j);
                        }
                    }
                }

                var pass = modelData.LockingPassword;

                // The mask and the model's LockingPassword are written in one action, after every
                // preset has been queued.
                var slotLocking = new SetSlotLockingMacroAction(Configuration.SelectedDevice, moduleAddress, pass, locks);
                actions.Add(slotLocking);


                // When every slot is empty, no preset is activated.
                if (toActivateIndex != 0xFF)
                    actions.Add(new ActivatePresetMacroAction(Configuration.SelectedDevice, moduleAddress, toActivateIndex));
            }

            return true;
        }

        /// <summary>
        /// Writes a name into a preset binary and returns the name used. With trimPowersoftInfos
        /// the name is cut down to the six-digit code, the xIN-yOUT tag and any suffix after it,
        /// e.g. "Foo_123456_Bar_2IN-4OUT_v1" becomes "123456_2IN-4OUT_v1"; a name that does not
        /// match is kept as it is.
        /// </summary>
        private string UpdatePresetNameInBinary(byte[] data, string name, bool trimPowersoftInfos = false)
        {
            if (trimPowersoftInfos)
            {
                Regex reg = new Regex(@"(.*_)?([0-9]{6})_.*([0-9]{1}IN-[0-9]{1}OUT)(_.*)?_?.*");
                name = reg.Replace(name, "$2_$3$4");
            }

            // The stored copy is padded with spaces to 30 characters and passed to
            // PresetEntry.UpdatePresetName with 130 and 30; the returned name stays unpadded.
            PresetEntry.UpdatePresetName(data, name.PadRight(30, ' '), 130, 30);

            return name;
        }

        /// <summary>
        /// Only DSPL, M_DRIVE and IPAL are checked, and every other type passes. When the firmware
        /// update is skipped, the device's current version is compared; otherwise the version
        /// parsed from the selected firmware file name is used.
        /// </summary>
        private bool checkFwVersion(DspType dspType, Version minimumVersion)
        {
            var settings = Configuration.CurrentSettings;

            switch (dspType)
            {
                case DspType.DSPL:
                case DspType.M_DRIVE:
                case DspType.IPAL:                    
                    if (settings.SkipFirmwareUpdate)
                    {
                        DeviceViewModel device = Configuration.SelectedDevice;
                        IEntityModel model = m_Host.AudioSystem.ModelManager.GetModel(device.ModelId);
                        FirmwareVersion fwVersion;
                        if (model == null)
                        {
                            var microFwVersion = FirmwareVersion.Parse(DSP4Helper.DecodeMicroFirmwareString(device.Entity.FirmwareVersionString));
                            var sharcFwVersion = FirmwareVersion.Parse(DSP4Helper.DecodeSharcFirmwareString(device.Entity.FirmwareVersionString));
                            fwVersion = microFwVersion;
                            if (microFwVersion.Version > sharcFwVersion.Version) fwVersion = sharcFwVersion;
                        }
                        else fwVersion = FirmwareVersionHelper.GetFirmwareVersion(device.Entity.FirmwareVersionString, model);
                        return fwVersion.Version >= minimumVersion;
                    }
                    else
                    {
                        return getFwVersionFromFileName(settings.Firmware).Version >= minimumVersion;
                    }
                default: return true;
            }
        }

        private FirmwareVersion getFwVersionFromFileName(String fwFileName)
        {
            if (String.IsNullOrEmpty(fwFileName)) return FirmwareVersion.Parse("0.0.0.0");

            if (fwFileName.StartsWith("DSP4"))
            {
                var pieces = fwFileName.Split('-');
                if (pieces.Length < 5) return FirmwareVersion.Parse("0.0.0.0");
                FirmwareVersion v;
                if (FirmwareVersion.TryParse(pieces[1], out v)) return v;
                if (FirmwareVersion.TryParse(pieces[2], out v)) return v;
            }

            if (fwFileName.ToLower().StartsWith("ipal") || fwFileName.ToLower().StartsWith("m-drive"))
            {
                var pieces = fwFileName.Split('_');
                if (pieces.Length < 2) return FirmwareVersion.Parse("0.0.0.0");
                FirmwareVersion v;
                if (FirmwareVersion.TryParse(pieces[1], out v)) return v;
            }

            return FirmwareVersion.Parse("0.0.0.0");
        }

        /// <summary>
        /// Appends the DSPL steps: parameters for both modules, active channels, disabling of every
        /// FIR and input-EQ filter, and a block of input and routing defaults. It then fills ten
        /// preset slots and either activates preset 1 or loads the default PAM.
        /// </summary>
        private bool initSharcBased(ref List<MacroAction> actions, ref Macro customMacro)
        {
            bool enableMute = false;
            bool ch1 = false;
            bool ch2 = false;
            bool ch1B = false;
            bool ch2B = false;

            var modelData = SettingsManager.Istance.GetKnownModels().FirstOrDefault(p => p.UniqueId == Configuration.CurrentSettings.ModelUniqueID);

            var isFwVersionSupportingSOA = checkFwVersion(modelData.DSPType, new Version(1, 6, 20, 0));

            for (uint i = 0; i < 2; i++)
            {
                // Modules must hold two entries; the loop index i is also the module address
                // passed to every parameter action.
                var moduleUniqueID = Configuration.CurrentSettings.Modules[(int)i];
                var moduleData = SettingsManager.Istance.GetModule(Configuration.SelectedDevice.DspType, modelData.Name, moduleUniqueID);

                foreach (var parameter in moduleData.DefaultParameters)
                {
                    bool toSet = false;
                    // SOA parameters are sent only for module 0 and skipped without notice for
                    // module 1. Any SOA parameter on older firmware empties the whole list, shows
                    // an error and aborts the build.
                    if (parameter.IsSoaParameter)
                    {
                        if (!isFwVersionSupportingSOA)
                        {
                            MessageBox.Show("Can't set SOA parameters on a firmware < 1.6.20.0", "Error!");
                            actions.Clear();
                            return false;
                        }
                        if (i == 0)
                        {
                            toSet = true;
                            // enableMute records that module 0 already carries a dSOA_Num_Chans
                            // value.
                            if (parameter.Type == enParameterType.dSOA_Num_Chans)
                                enableMute = true;
                        }
                    }
                    else
                    {
                        toSet = true;
                    }
                    if (toSet)
                        actions.Add(new SetParameterMacroAction(Configuration.SelectedDevice, i, parameter));
                }

                if (i == 0)
                {
                    // Ch1 and Ch2 of module 0 and then of module 1 become the four flags of
                    // SetActiveChannels.
                    ch1 = Convert.ToBoolean(moduleData.Ch1Enabled);
                    ch2 = Convert.ToBoolean(moduleData.Ch2Enabled);
                }
                else
                {
                    ch1B = Convert.ToBoolean(moduleData.Ch1Enabled);
                    ch2B = Convert.ToBoolean(moduleData.Ch2Enabled);
                }
            }

            //load Soa if necessary
            if (!enableMute & isFwVersionSupportingSOA)
            {
                // When module 0 supplied no dSOA_Num_Chans and the firmware supports SOA, the
                // count is written as 0 at address 0; on older firmware nothing is sent.
                actions.Add(new SetParameterMacroAction(Configuration.SelectedDevice, 0, new ParameterInfo(enParameterType.dSOA_Num_Chans, 0)));
            }


            //enable sharc channels
            actions.Add(new GenericCommandMacroAction<SetActiveChannels>(Configuration.SelectedDevice, new SetActiveChannels(ch1, ch2, ch1B, ch2B), "Setting channels enabled"));

            // diable all OUTEq Filters
            byte[] nullFilterData = new byte[8];
            // One aggregated command disables, with an 8-byte zero payload, the output FIR of
            // channels 0 to 3 and the pre-output FIR, each in both the Working and Alternate
            // presets, plus the 96 input-EQ filters of channel 0: 8 + 2 + 96 = 106 commands in a
            // single action.
            List<Command> commandSet = new List<Command>();
            for (byte ch = 0; ch < 4; ch++)
            {
                commandSet.Add(new SetOutputFIREnable(PresetNumberEnum.Working, (DSPChannelIdentifier) ch, nullFilterData));
                commandSet.Add(new SetOutputFIREnable(PresetNumberEnum.Alternate, (DSPChannelIdentifier)ch, nullFilterData));
            }

            // pre output
            commandSet.Add(new SetPreOutputFIREnable(PresetNumberEnum.Working, nullFilterData));
            commandSet.Add(new SetPreOutputFIREnable(PresetNumberEnum.Alternate, nullFilterData));


            // input eq
            for (uint i = 0; i < 96; i++)
            {
                commandSet.Add(new PowersoftSDK.Audio.Common.Commands.InputEqualizer.SetFilterEnable(DSPChannelIdentifier.Channel_00, i, false));
            }
            actions.Add(new GenericCommandMacroAction<AggregatedCommand>(Configuration.SelectedDevice, new AggregatedCommand(commandSet.ToArray()), "Disable All InputEq Filters"));


            actions.Add(new SetFactoryPresetMacroAction(Configuration.SelectedDevice, 0));

            //setting up this stuff...
            actions.Add(new GenericCommandMacroAction<SetInputAuxDelay>(Configuration.SelectedDevice, new SetInputAuxDelay(0), "Setting input aux delay to 0"));
            actions.Add(new GenericCommandMacroAction<SetSystemParametersData>(Configuration.SelectedDevice, new SetSystemParametersData(RoutingModeEnum.Point, RoutingModeEnum.Point, InputChannelSelectionEnum.Single, ReproductionModeEnum.Monophonic, DigitalBackupEnum.Channel2, 1.0), "Setting input routing"));
            actions.Add(new GenericCommandMacroAction<DisableAllFilters>(Configuration.SelectedDevice, new DisableAllFilters(), "Disabling all input eq filters"));
            actions.Add(new GenericCommandMacroAction<SetInputMuteAndPolarity>(Configuration.SelectedDevice, new SetInputMuteAndPolarity(false, false), "Disabling input phase reversed and mute"));
            actions.Add(new GenericCommandMacroAction<PowersoftSDK.Audio.Common.Commands.InputEqualizer.SetGain>(Configuration.SelectedDevice, new PowersoftSDK.Audio.Common.Commands.InputEqualizer.SetGain(DSPChannelIdentifier.Channel_00, 1.0), "Setting input gain"));
            actions.Add(new GenericCommandMacroAction<PowersoftSDK.Audio.Common.Commands.InputEqualizer.SetDelay>(Configuration.SelectedDevice, new PowersoftSDK.Audio.Common.Commands.InputEqualizer.SetDelay(DSPChannelIdentifier.Channel_00, 0), "Disabing preoutput delay"));
            actions.Add(new GenericCommandMacroAction<SetPreOutEqGain>(Configuration.SelectedDevice, new SetPreOutEqGain(PresetNumberEnum.Working, 1.0), "Disabling preoutput gain"));
            actions.Add(new GenericCommandMacroAction<SetInputPinkNoiseEnable>(Configuration.SelectedDevice, new SetInputPinkNoiseEnable(false), "Disabling pink noise generator"));
            actions.Add(new GenericCommandMacroAction<SetInputPinkNoiseLevel>(Configuration.SelectedDevice, new SetInputPinkNoiseLevel(0), "Setting pink noise level to 0"));
            actions.Add(new GenericCommandMacroAction<SetInputLatencyCompensation>(Configuration.SelectedDevice, new SetInputLatencyCompensation(false), "Enabling input latency compensation"));
            actions.Add(new GenericCommandMacroAction<DisableAllGroups>(Configuration.SelectedDevice, new DisableAllGroups(), "Disabling all group"));

            // add presets
            var baseBinary = m_Host.AudioSystem.Models.FirstOrDefault(m => m.Name == "DSP4").CreateEntity(Guid.NewGuid());
            // The entity created from the "DSP4" model serves only to build the aux-preset and
            // preset-import commands of the custom branch, through these two casts.
            var pmBinary = baseBinary as IPresetManageable;
            var auxBinary = baseBinary as ISupportAuxPresetCommand;
            

            if (Configuration.PowersoftModel)
            {
                for (int i = 0; i < 10; i++)
                {
                    // Stock path: ten slots are named Preset_1 to Preset_10, with the slot index i
                    // and i + 2 passed to SavePresetData; each write uses MinSuccessIntervall 1500
                    // and up to three retries.
                    var setPresetName = new GenericCommandMacroAction<SavePresetData>(Configuration.SelectedDevice, new SavePresetData((byte)0, (byte)(i + 2), (byte)(i), true, "Preset_" + (i + 1).ToString(), false, 0), "Setting default preset on slot " + (i + 1).ToString());
                    setPresetName.MinSuccessIntervall = 1500;
                    setPresetName.MaxRetries = 3;
                    actions.Add(setPresetName);
                }
                // LoadPresetAndReadValues(2, 0) then activates the first written preset; the 2
                // matches the i + 2 value of slot 0.
                actions.Add(new GenericCommandMacroAction<LoadPresetAndReadValues>(Configuration.SelectedDevice, new LoadPresetAndReadValues(2, 0), "Activating preset 1 "));
            }
            else
            {
                AudioSystemStatusEntity entity;
                int toActivateIndex = -1;
                for (int i = 0; i < 10; i ++) 
                {
                    var Preset = new PresetEntry();

                    // Every slot gets the same family id from getCategoryFamilyId, EEPROM as its
                    // memory type, and an Id equal to the slot index.
                    Preset.DeviceFamilyId = getCategoryFamilyId(modelData.Category, modelData.Family, modelData.DSPType);
                    Preset.MemoryType = MemoryTypeEnum.EEProm;
                    Preset.Id = (byte)(i);
                    // Empty slots are still imported, flagged as empty, not editable and with
                    // password 0, so all ten slots receive an import command.
                    if (modelData.EEPromPresetsList[i] == null || string.IsNullOrEmpty(modelData.EEPromPresetsList[i].PresetName))
                    {
                        Preset.IsEmpty = true;
                        Preset.IsEditable = false;
                        Preset.Password = 0;
                    }
                    else
                    {
                        if (toActivateIndex == -1) toActivateIndex = i;

                        var pamPath = Path.Combine(SettingsManager.Istance.GetPamPath(false, modelData.UniqueId, modelData.DSPType), modelData.EEPromPresetsList[i].PresetName);
                        if (!ArmoniaPamHelper.Import(pamPath, out entity))
                            return false;
                        Preset.Load(Path.GetFileNameWithoutExtension(pamPath), entity);
                        Preset.IsEditable = modelData.EEPromPresetsList[i].IsLocked;
                        Preset.Password = Utilities.ExtractCodeFromPassword(modelData.LockingPassword);

                        // Each filled slot first loads its PAM into aux memory and then, like the
                        // empty ones, gets a preset import with the same retry settings as the
                        // stock path.
                        var auxPresetCommand = new GenericCommandMacroAction<Command>(Configuration.SelectedDevice, auxBinary.GetAuxPresetCommand(entity), $"Loading  preset {Preset.Name} on aux memory");
                        actions.Add(auxPresetCommand);
                    }
                    var presetImport = new GenericCommandMacroAction<BaseAggregatedCommand>(Configuration.SelectedDevice, pmBinary.GetPresetImportCommand(Preset), $"Importing preset {Preset.Name} on slot n. {i + 1}");
                    presetImport.MinSuccessIntervall = 1500;
                    presetImport.MaxRetries = 3;
                    actions.Add(presetImport);
                }
                // A DefaultPam chosen in settings is taken from the model's PAM folder with ".pam"
                // appended; otherwise the model's DefaultPam from that folder is used. Either one
                // is loaded after all ten slots.
                string defaultPam = string.IsNullOrWhiteSpace(Configuration.CurrentSettings.DefaultPam) ? Path.Combine(SettingsManager.Istance.GetPamPath(false, modelData.UniqueId, modelData.DSPType), modelData.DefaultPam) : Path.Combine(SettingsManager.Istance.GetPamPath(false, modelData.UniqueId, modelData.DSPType), Configuration.CurrentSettings.DefaultPam + ".pam");

                actions.Add(new LoadPamMacroAction(Configuration.SelectedDevice, m_Host.AudioSystem, defaultPam));
            }


            return true;
        }

        /// <summary>
        /// Joins the OEM manufacturer code, category, family and DSP type name with underscores,
        /// e.g. "abc_Cat_Fam_DSPL", and hashes that text with GetOldHashCode.
        /// </summary>
        private int getCategoryFamilyId(String category, String family, DspType dspType)
        {
            return (IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.ManufacturerCode + "_" + category + "_" + family + "_" + dspType.ToString()).GetOldHashCode();
        }

        /// <summary>
        /// Detaches the progress handler before dropping the macros, so events from an old macro no
        /// longer drive this pane.
        /// </summary>
        private void clearMacros()
        {
            foreach (var macro in Macros)
            {
                macro.PropertyChanged -= OnMacroPropertyChanged;
            }

            Macros.Clear();
        }

        /// <summary>
        /// Starts a fresh run: it sets Progress, pauses the probe, discards the previous macros and
        /// builds new ones by DspType. On a build failure it ends the operation as Failed and moves
        /// to the remote-entities pane; otherwise only the first macro is started, and
        /// OnMacroPropertyChanged drives the rest of the run.
        /// </summary>
        public void Play()
        {
            Status = InitializationStatus.Progress;

            // The probe stays paused until OperationEnded becomes true.
            m_Host.AudioSystem.ProbeIsPaused = true;
            OperationEnded = false;

            clearMacros();

            bool failed = true;

            switch (Configuration.SelectedDevice.DspType)
            {
                case DspType.LOTO:
                    failed = !InitLotoMacros();
                    break;
                case DspType.TTM:
                    failed = !InitTTMMacros();
                    break;
                case DspType.Mezzo:
                    //Mezzo Lite
                    failed = !InitMezzoMacros();
                    break;
                case DspType.FLEXA:
                    //Flexa USB
                    failed = !InitFlexaMacros();
                    break;
                default:
                    failed = !InitMacros();
                    break;
            }

            if (failed)
            {
                OperationEnded = true;
                Status = InitializationStatus.Failed;
                this.RemoteEntities();
            }
            else
                Macros.ElementAt(0).Play();
        }

        /// <summary>
        /// Returning null disables moving back from this pane.
        /// </summary>
        public override IWizardShellPane GetBackMoveWizardPane()
        {
            return null;
        }

        /// <summary>
        /// Moves to the origin three levels up, and to nothing when the first or second level is
        /// missing.
        /// </summary>
        public override IWizardShellPane GetNextMoveWizardPane()
        {
            if (null == Origin || null == Origin.Origin)
            {
                return null;
            }

            return Origin.Origin.Origin;
        }

        /// <summary>
        /// Drops the macros, so a later activation starts a new run, and asks the root shell to
        /// move back.
        /// </summary>
        public void Home()
        {
            clearMacros();
            ((RootShellPaneViewModel)m_Root).MoveBack();
        }

        /// <summary>
        /// Clears the macros the same way as Home, then asks the root shell to move forward.
        /// </summary>
        public void RemoteEntities()
        {
            clearMacros();
            ((RootShellPaneViewModel)m_Root).MoveNext();
        }

        /// <summary>
        /// Ignored while the pane is inactive. Otherwise it refreshes Macros, Actions and the
        /// running row, then advances the run. With one macro, the run ends when it stops running
        /// and succeeds only if it completed. With two, a completed first macro starts the second,
        /// and the run ends when the second stops; a first macro that stops without completing ends
        /// the run as Failed.
        /// </summary>
        private void OnMacroPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsActive)
            {
                NotifyOfPropertyChange(() => Macros);

                NotifyOfPropertyChange(() => Actions);
                SelectedAction = Actions.FirstOrDefault(c => c.MacroActionState == MacroActionState.Running);
                NotifyOfPropertyChange(() => SelectedAction);

                if (null != SelectedAction)
                {
                    LogManager.Write(LogMessageType.Debug, "Running action -> {0}", SelectedAction.Name);
                }

                // macroNotStarted is true for every state other than Running, so it also covers a
                // first macro that has already finished.
                var macroNotStarted = !MacroState.Running.Equals(Macros.ElementAt(0).OverallState);

                // add single channel
                if (macroNotStarted && Macros.Count == 1)
                {
                    OperationEnded = macroNotStarted;
                    // Success needs every macro in Completed; the first macro ending in any other
                    // state gives Failed.
                    Status = Macros.TrueForAll(target => MacroState.Completed.Equals(target.OverallState)) ? InitializationStatus.Success : InitializationStatus.Failed;
                    return;
                }

                if (macroNotStarted)
                {
                    if (MacroState.Completed.Equals(Macros.ElementAt(0).OverallState))
                    {
                        // run second channel
                        if (Macros.ElementAt(1).OverallState == MacroState.NotStarted)
                        {
                            Macros.ElementAt(1).Play();
                        }
                        else
                        {
                            // Events that arrive while the second macro is still running change
                            // nothing; once it stops, OperationEnded and the final Status are set.
                            OperationEnded = !MacroState.Running.Equals(Macros.ElementAt(1).OverallState);
                            if (OperationEnded)
                            {
                                Status = Macros.TrueForAll(target => MacroState.Completed.Equals(target.OverallState)) ? InitializationStatus.Success : InitializationStatus.Failed;
                            }
                        }
                    }
                    else
                    {
                        // the macro failed -> all done
                        OperationEnded = true;
                        Status = InitializationStatus.Failed;
                    }
                }
            }
        }


        /// <summary>
        /// Setting true resumes the audio system probe that Play paused; setting false leaves the
        /// probe as it is, and assigning the current value does nothing.
        /// </summary>
        public bool OperationEnded
        {
            get { return m_operationEnded; }
            set
            {
                if (m_operationEnded == value)
                {
                    return;
                }

                m_operationEnded = value;
                if (OperationEnded)
                {
                    m_Host.AudioSystem.ProbeIsPaused = false;
                }
                NotifyOfPropertyChange(() => OperationEnded);
            }
        }

        /// <summary>
        /// Opens the embedded wav asset from the executing assembly; any exception yields null,
        /// which turns off the success sound.
        /// </summary>
        private static SoundPlayer loadHallelujah()
        {
            try
            {
                return new SoundPlayer(PowersoftSDK.ArmoniaProMan.Common.Utils.GetEmbeddedStream(Path.Combine("assets","hallelujah.wav"), System.Reflection.Assembly.GetExecutingAssembly()));
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Plays the success sound only in Release builds, loading it on first use and ignoring
        /// playback errors. With remote control enabled, Success answers with code 0 and Failed
        /// with code 1; the response is then sent and the pane returns Home, while a Progress
        /// status sends nothing.
        /// </summary>
        private void onStatusChanged()
        {
            if (Status == InitializationStatus.Success
                && VersionHandler.Type == VersionType.Release
                && m_soundPlayer != null)
            {
                try
                {
                    if (!m_soundPlayer.IsLoadCompleted)
                    {
                        m_soundPlayer.Load();
                    }
                    m_soundPlayer.Play();
                }
                catch
                {
                }
            }

            if (RemoteControllerContext.Istance.Enable)
            {
                var me = m_Root as ISupportRemoteControl;

                if (Status == InitializationStatus.Success)
                {
                    me.UpdateResponse(0, "Success");
                }
                else if (Status == InitializationStatus.Failed)
                {
                    me.UpdateResponse(1, "Cannot initialize device");
                }
                else
                {
                    return;
                }

                me.Send(true);
                Home();
            }
        }

        #endregion
    }
}
