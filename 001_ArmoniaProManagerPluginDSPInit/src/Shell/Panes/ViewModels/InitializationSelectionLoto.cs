/*
 * Drives the wizard step that chooses the firmware and the output setup for a Loto device before
 * initialization, and turns those choices into a DSPInitSettings stored on the session when the
 * wizard moves on. Firmware choices come from two sources that updateFirmwares merges: remote
 * entries, requested on a background task at construction and reported through
 * FirmwareListRetrieved, and local files listed by SettingsManager. The four amp slots in
 * Configuration feed ApplyConfiguration, which fills the four output ways in ConfigurationDetailed
 * from the Loto configuration table. Ways are paired (0 with 1, 2 with 3), and a property handler
 * keeps the gain and output mode of each pair in step. Settings can also come from a custom model,
 * from an imported file or, under remote control, from a settings file applied in OnActivate that
 * advances the wizard without user input.
 */
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using ArmoniaProManager.Plugin.DSPInit.Converter;
using ArmoniaProManager.Plugin.DSPInit.RootShell;
using ArmoniaProManager.Plugin.DSPInit.Localization;
using Caliburn.Micro;
using PowersoftSDK.ArmoniaProMan.Common;
using PowersoftSDK.ArmoniaProMan.Common.FirmwareManager;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.UI.WizardShell;
using PowersoftSDK.Entities;
using PowersoftSDK.Globalization;
using PowersoftSDK.MVVM.Windows.Collections;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.UI.ViewModels.WizardShell;
using PowersoftSDK.Windows.Dialogs;
using PowersoftSDK.Windows.Input;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using PowersoftSDK.ArmoniaProMan.Common.Interfaces;
using PowersoftSDK.Collections.Threading;
using PowersoftSDK.Extensions;
using ConversionHelper = PowersoftSDK.Mathematics.ConversionHelper;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels
{
    /// <summary>
    /// Ways 0 and 2 carry the values of the two modules. Gains, output modes and module ids are
    /// read only from those indexes, and the pair sync mirrors them into ways 1 and 3.
    /// </summary>
    public class InitializationSelectionLoto: WizardShellPane
    {
        #region Fields

        private const string LOTO_MODELID = "LPX";
        /// <summary>
        /// Model id used both to request and to filter firmware lists, and set on the entries built
        /// from local files.
        /// </summary>
        private const string LOTO_DANTE_MODELID = "DLPX";

        private IAudioPluginHost m_Host;

        private static Version m_minorFWVersion = new Version(1, 10, 0, 76);
        private bool m_onlyFirmwareUpdate;
        private bool m_outConfigurated;
        private FirmwareInfo m_selectedFirmware;
        private bool m_skipFirmwareUpdate;
        private bool m_canSkipFirmwareUpdate;
        /// <summary>
        /// Amp count that ApplyConfiguration uses both to pick the way-to-slot map and as the first
        /// key into m_combo. Only 1 to 4 are accepted there.
        /// </summary>
        private int m_totalAmpsConnected;
        private int m_analogSourceCount;
        private int m_globalSensivity;
        private bool m_isUserInteractionDisplay;
        private bool m_hasAES3;
        /// <summary>
        /// Four amp slots, indexes 0 to 3. ApplyConfiguration reads the model and configuration
        /// from the slots its map points at.
        /// </summary>
        private readonly BindableCollection<OutConfiguration> m_configuration;
        /// <summary>
        /// Four output ways, indexes 0 to 3, paired as (0,1) and (2,3). The constructor subscribes
        /// to each way so that an edit in one way of a pair reaches the other.
        /// </summary>
        private readonly BindableCollection<OutConfigurationDetailed> m_configurationDetailed;
        private ModelData m_selectedCustomModel;
        /// <summary>
        /// Lookup table indexed by amp count, amp model, amp configuration and way index. It gives
        /// each way its configuration, output modes, model, values and gain.
        /// </summary>
        private LotoConfigurations m_combo;
        /// <summary>
        /// Amp-layout key built by ApplyConfiguration, for example "1_0_2" for one amp with model 0
        /// and configuration 2. It is embedded in the composed ModelUniqueID.
        /// </summary>
        private string m_uniqueID;
        private readonly ThreadSafeObservableCollection<FirmwareInfo> m_availableFirmwares;
        /// <summary>
        /// Pulls a four-part version that follows "-v" in a file name. For "fw-v1.10.0.76.bin",
        /// group 1 is "1.10.0.76." because the last optional dot takes the dot before the
        /// extension, which updateFirmwares then trims.
        /// </summary>
        private static Regex m_filterRegex = new Regex(@"-v((\d+\.?){4})", RegexOptions.IgnoreCase);

        #endregion


        #region Properties
        public FirmwareInfo SelectedFirmware
        {
            get => m_selectedFirmware;
            set
            {
                if (m_selectedFirmware == value)
                    return;

                m_selectedFirmware = value;
                NotifyOfPropertyChange(() => SelectedFirmware);
            }
        }

        public bool OutConfigurated
        {
            get { return m_outConfigurated; }
            set
            {
                if (m_outConfigurated == value)
                    return;

                m_outConfigurated = value;
                NotifyOfPropertyChange(() => OutConfigurated);
            }
        }

        public SimpleReadOnlyObservableCollection<FirmwareInfo> AvailableFirmwares { get; private set; }

        public int GlobalSensivity
        {
            get { return m_globalSensivity; }
            set
            {
                if (m_globalSensivity == value)
                    return;

                m_globalSensivity = value;
                NotifyOfPropertyChange(() => GlobalSensivity);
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
                // Turning update-only on also clears SkipFirmwareUpdate. Turning it off leaves
                // SkipFirmwareUpdate as it is.
                if (m_onlyFirmwareUpdate)
                    SkipFirmwareUpdate = false;
            }
        }

        public bool IsUserInteractionDisplay {
            get {
                return m_isUserInteractionDisplay;
            }
            set {
                if (m_isUserInteractionDisplay == value)
                    return;

                m_isUserInteractionDisplay = value;
                NotifyOfPropertyChange(() => IsUserInteractionDisplay);
            }
        }

        public bool HasAES3
        {
            get { return m_hasAES3; }
            set
            {
                if (m_hasAES3 == value)
                    return;

                m_hasAES3 = value;
                NotifyOfPropertyChange(() => HasAES3);
            }
        }

        public bool SkipFirmwareUpdate
        {
            get { return m_skipFirmwareUpdate; }
            set
            {
                if (m_skipFirmwareUpdate == value)
                    return;

                // Setting true is ignored without notice while skipping is not allowed. Setting
                // false always goes through, so OnActivate and OnlyFirmwareUpdate can always clear
                // it.
                if (!CanSkipFirmwareUpdate && value)
                    return;

                m_skipFirmwareUpdate = value;
                NotifyOfPropertyChange(() => SkipFirmwareUpdate);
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
                NotifyOfPropertyChange(() => CanSkipFirmwareUpdate);
            }
        }

        /// <summary>
        /// The view is offered 1 or 2 amps, while ApplyConfiguration also handles 3 and 4.
        /// </summary>
        public IEnumerable<int> AmpsCanBeConnected
        {
            get
            {
                yield return 1;
                yield return 2;
            }
        }

        public int TotalAmpsConnected
        {
            get { return m_totalAmpsConnected; }
            set
            {
                if (m_totalAmpsConnected == value)
                    return;

                m_totalAmpsConnected = value;
                NotifyOfPropertyChange(() => TotalAmpsConnected);
            }
        }

        public IEnumerable<int> AnalogSourceCountAvailable
        {
            get
            {
                yield return 1;
                yield return 2;
            }
        }

        public int AnalogSourceCount
        {
            get { return m_analogSourceCount; }
            set
            {
                if (m_analogSourceCount == value)
                    return;

                m_analogSourceCount = value;
                NotifyOfPropertyChange(() => AnalogSourceCount);
            }
        }

        public BindableCollection<OutConfiguration> Configuration => m_configuration;

        public BindableCollection<OutConfigurationDetailed> ConfigurationDetailed => m_configurationDetailed;

        /// <summary>
        /// A new command is created on each read. Running it resets all four ways and the
        /// sensitivity through ClearConfiguration.
        /// </summary>
        public ICommand ClearCommand => new DelegateCommand(ClearConfiguration);

        public ModelData SelectedCustomModel
        {
            get { return m_selectedCustomModel; }
            set
            {
                if (m_selectedCustomModel == value)
                    return;

                m_selectedCustomModel = value;
                NotifyOfPropertyChange(() => SelectedCustomModel);

                // Only Loto custom models change the form; null or any other ModelData is just
                // stored. The BasedOn text is removed from ConfigurationUniqueId, and the
                // remainder is parsed by fillSettingsFromCustomConfiguration.
                if (m_selectedCustomModel is LotoModelData customModel)
                {
                    fillSettingsFromCustomConfiguration(customModel.ConfigurationUniqueId.Replace(customModel.BasedOn,
                        string.Empty));
                    // These lines run after fillSettingsFromCustomConfiguration because its
                    // ApplyConfiguration resets the sensitivity to 4 and loads the table gains,
                    // which would overwrite anything set earlier. Gains are written to ways 0 and
                    // 2 only, and the pair handler copies them to ways 1 and 3.
                    IsUserInteractionDisplay = customModel.IsUserInteractionDisplay;
                    GlobalSensivity = Convert.ToInt32(customModel.GlobalSensitivity);
                    //We set module 0 gain
                    m_configurationDetailed[0].Gain = customModel.Gains[0];
                    //We set module 1 gain
                    m_configurationDetailed[2].Gain = customModel.Gains[2];
                }
            }
        }

        public IEnumerable<ModelData> AvailableCustomModels
        {
            get
            {
                // Keeps the known Loto models that have the device's DSP type. Non-Dante devices
                // are offered the basic models and Dante devices the non-basic ones.
                return
                    ((RootShellPaneViewModel) m_Root).KnownModels.OfType<LotoModelData>().Where(
                        p => p.DSPType == DSPInitContext.Instance.Session.SelectedDevice.DspType && p.IsBasic == !DSPInitContext.Instance.Session.SelectedDevice.IsDante);
            }
        }
        #endregion

        #region Constructor && Ctors use
        public InitializationSelectionLoto(WizardShellPane origin, IAudioPluginHost host)
            : base(new Guid("{05BAD2E1-DF30-4549-A162-75B2B2DE3A24}"))
        {
            // A missing host makes construction fail with a localized error.
            if (host == null)
                throw new InvalidOperationException(LocalizationManager.GetResource<string>(Helper.LocalizationSource, "OEM_Error_InvalidApplicationHost"));
            m_Host = host;

            Origin = origin;
            Childrens.Add(new DoInitialization(this, host));

            m_configuration = new BindableCollection<OutConfiguration>
            {
                new OutConfiguration(0),
                new OutConfiguration(1),
                new OutConfiguration(2),
                new OutConfiguration(3),
            };
            m_configurationDetailed = new BindableCollection<OutConfigurationDetailed>
            {
                new OutConfigurationDetailed(0),
                new OutConfigurationDetailed(1),
                new OutConfigurationDetailed(2),
                new OutConfigurationDetailed(3),
            };
            // With one subscription per way, InitializationSelectionLoto_PropertyChanged can
            // mirror gain and output mode changes across each pair.
            foreach (var outConfigurationDetailed in m_configurationDetailed)
            {
                outConfigurationDetailed.PropertyChanged += this.InitializationSelectionLoto_PropertyChanged;
            }

            m_combo = Utils.GetLotoConfigurations();

            // Defaults are written to the fields directly, so no change notification is raised.
            // The 4 matches the value that ClearConfiguration restores.
            m_globalSensivity = 4;
            m_analogSourceCount = 1;

            m_availableFirmwares = new ThreadSafeObservableCollection<FirmwareInfo>();
            AvailableFirmwares = m_availableFirmwares.AsReadOnlyBindable();
            FirmwareManager.Istance.FirmwareListRetrieved -= Istance_FirmwareListRetrieved;
            FirmwareManager.Istance.FirmwareListRetrieved += Istance_FirmwareListRetrieved;

            // The remote list is requested off the UI thread. The result arrives through
            // Istance_FirmwareListRetrieved, which refreshes the list only when the event is for
            // the Dante Loto model id.
            Task.Factory.StartNew(() =>
            {
                FirmwareManager.Istance.UpdateRemoteFirmwareByModelId(LOTO_DANTE_MODELID);
            });
        }

        private void Istance_FirmwareListRetrieved(FirmwareManager obj, FirmwareManager.FirmwareListRetrievedEventArgs e)
        {
            if (e.Model == LOTO_DANTE_MODELID)
                updateFirmwares();
        }

        /// <summary>
        /// Keeps the two ways of each pair in step. The pair starts at the even index at or below
        /// the sender's index: way 3 gives offset 2, and way 0 gives offset 0.
        /// </summary>
        private void InitializationSelectionLoto_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var oCD = sender as OutConfigurationDetailed;
            if (oCD == null)
                return;

            // here we are syncronizing the two way model gains
            var offset = oCD.Index % 2 == 0 ? oCD.Index : oCD.Index - 1;
            switch (e.PropertyName)
            {
                case nameof(OutConfigurationDetailed.Gain):
                {
                    // synchronization of gain
                    m_configurationDetailed[offset].Gain = oCD.Gain;
                    // Both ways are written, the sender included, so the pair ends with a single
                    // gain.
                    m_configurationDetailed[offset + 1].Gain = oCD.Gain;
                    break;
                }
                case nameof(OutConfigurationDetailed.OutputMode):
                {
                    // synchrnoization of modes
                    if (oCD.OutputMode == null)
                        return;
                    
                    // Picks the partner way. An even sender (offset equals index) targets offset+1
                    // and an odd sender targets offset, so way 2 syncs to way 3 and way 3 to way
                    // 2. The mode is copied only when the partner lists it among its available
                    // modes; otherwise the partner keeps its own mode.
                    var otherWaySyncOffset = offset == oCD.Index ? 1 : 0;
                    if (m_configurationDetailed[offset + otherWaySyncOffset].AvailableOutputModes.Contains(oCD.OutputMode.Value))
                        m_configurationDetailed[offset + otherWaySyncOffset].OutputMode = oCD.OutputMode;

                    break;
                }
            }

        }

        /// <summary>
        /// Rebuilds m_availableFirmwares from the remote list, kept at or above the minimum
        /// version, and from the local firmware files for the device's DSP type. When a local file
        /// has the same file name as a remote entry, the local file wins: the remote info is
        /// dropped and any online entry already shown for it is removed. Changes to the shown list
        /// are dispatched to the UI thread.
        /// </summary>
        private void updateFirmwares()
        {
            var fwInfos =
                FirmwareManager.Istance.GetFirmwares(LOTO_DANTE_MODELID)
                    .Where(fw => fw.Version >= m_minorFWVersion).ToList();

            var fileList =
                SettingsManager.Istance.GetFirmwareFiles(DSPInitContext.Instance.Session.SelectedDevice.DspType, true);
            foreach (var fwPath in fileList)
            {
                var fwInfo = fwInfos.FirstOrDefault(ofw => ofw.FileName == fwPath);
                if (fwInfo != null)
                    fwInfos.Remove(fwInfo);

                var justCheckedFirmwareInfo =
                    m_availableFirmwares.FirstOrDefault(ofw => !ofw.Offline && ofw.FileName == fwPath);
                if (justCheckedFirmwareInfo != null)
                    // we remove the to be removed firmware is not synchronized
                    Execute.OnUIThread(() => m_availableFirmwares.Remove(justCheckedFirmwareInfo));
            }

            // Drops from the pending lists anything already shown: remote infos by file name, and
            // local files that already appear as offline entries.
            foreach (var existFwInfo in m_availableFirmwares)
            {
                var versionInfo = fwInfos.FirstOrDefault(ofw => ofw.FileName == existFwInfo.FileName);
                if (versionInfo != null)
                    fwInfos.Remove(versionInfo);

                var offilneInfo =
                    fileList.FirstOrDefault(ofw => ofw == existFwInfo.FileName);
                if (offilneInfo != null && existFwInfo.Offline)
                    // we remove the to be removed firmware is not synchronized
                    fileList.Remove(offilneInfo);
            }

            // Remote entries are checked by version inside the UI-thread action, so a version
            // already shown under any file name is not added again.
            foreach (var info in fwInfos)
            {
                Execute.OnUIThread(() =>
                {
                    if (m_availableFirmwares.Any(i => i.Version == info.Version))
                        return;

                    m_availableFirmwares.Add(info);
                });
            }

            // A local file needs a parsable "-v" version at or above the minimum. A name without a
            // match makes the indexer throw, and the catch skips that file, as it does for a
            // version that cannot be parsed.
            foreach (var file in fileList)
            {
                try
                {
                    if (Version.Parse(m_filterRegex.Matches(file)[0].Groups[1].Value.Trim('.')) < m_minorFWVersion)
                        continue;
                }
                catch
                {
                    continue;
                }

                Execute.OnUIThread(() =>
                {
                    if (m_availableFirmwares.Any(i => i.FileName == file))
                        return;

                    m_availableFirmwares.Insert(0,
                        new FirmwareInfo(LOTO_DANTE_MODELID,
                            Path.Combine(
                                SettingsManager.Istance.GetFirmwarePath(
                                    DSPInitContext.Instance.Session.SelectedDevice.DspType), file), new Version(0, 0, 0, 0))
                        {
                            FileName = file,
                            Offline = true
                        });
                });
            }

            // When nothing is offered, the update is skipped. The SkipFirmwareUpdate setter
            // ignores this while skipping is not allowed.
            if (!m_availableFirmwares.Any())
            {
                SkipFirmwareUpdate = true;
            }
        }

        #endregion

        #region Private methods

        public void Back()
        {
            ((RootShellPaneViewModel)m_Root).MoveBack();
        }

        /// <summary>
        /// Going back skips the immediate origin and returns to the origin's own origin, or null
        /// when this pane has no origin.
        /// </summary>
        public override IWizardShellPane GetBackMoveWizardPane()
        {
            if (Origin == null)
                return null;
            return Origin.Origin;
        }

        /// <summary>
        /// The list is also built here so that local files appear without waiting for the remote
        /// query.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            updateFirmwares();
        }

        /// <summary>
        /// Fails when the remote-control settings file name is blank or the file is missing on
        /// disk, or when LoadSettings rejects the file at path for the session model and DSP type.
        /// OnActivate passes that same remote file as path.
        /// </summary>
        private bool loadConfigurationFromFile(string path)
        {
            DSPInitSettings settingsToApply;
            if (string.IsNullOrWhiteSpace(RemoteControllerContext.Istance.SettingsFile) ||
                !File.Exists(RemoteControllerContext.Istance.SettingsFile) ||
                !DSPInitContext.Instance.LoadSettings(DSPInitContext.Instance.Session.PowersoftModel, DSPInitContext.Instance.Session.SelectedDevice.DspType, path, out settingsToApply))
            {
                return false;
            }

            setDspSettings(settingsToApply);
            return true;
        }

        /// <summary>
        /// The converter receives these six values in this order and returns a bool, so the array
        /// order must stay aligned with the converter's inputs.
        /// </summary>
        private bool canNext()
        {
            return (bool)InitializationLotoCanNextMultiConverter.Default.Convert(
                new object[]
                {
                    SelectedFirmware, OnlyFirmwareUpdate, SkipFirmwareUpdate, OutConfigurated,
                    DSPInitContext.Instance.Session.PowersoftModel,DSPInitContext.Instance.Session.SelectedDevice.Serial
                }, null, null, null);
        }

        /// <summary>
        /// Each activation sets two analog sources and enables AES3 only on Dante devices. It then
        /// works out from the device's firmware version whether skipping is allowed.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            AnalogSourceCount = AnalogSourceCountAvailable.Max();
            HasAES3 = DSPInitContext.Instance.Session.SelectedDevice.IsDante;

            bool canSkipFWUpdate = true;
            if (DSPInitContext.Instance.Session.SelectedDevice.FirmwareVersion.Version < m_minorFWVersion)
            {
                SkipFirmwareUpdate = false;
                canSkipFWUpdate = false;
            }

            CanSkipFirmwareUpdate = canSkipFWUpdate;

            // Under remote control the step runs without user input. The remote serial is set on
            // the device and the settings file is applied. The wizard advances only if canNext
            // accepts the result; otherwise status 1 with an error text is sent back and the
            // wizard returns home.
            if (RemoteControllerContext.Istance.Enable)
            {
                var remoteHandler = (ISupportRemoteControl)m_Root;
                DSPInitContext.Instance.Session.SelectedDevice.Serial = RemoteControllerContext.Istance.Serial;
                if (loadConfigurationFromFile(RemoteControllerContext.Istance.SettingsFile) && canNext())
                {
                    Next();
                }
                else
                {
                    remoteHandler.UpdateResponse(1, "Settings are invalid");
                    remoteHandler.Send(true);
                    ((RootShellPaneViewModel)m_Root).MoveHome();
                }
            }
        }

        #endregion

        #region Interaction Events
        /// <summary>
        /// Imports a firmware file through InitializationUtils with the localized filter and
        /// refreshes the list. It then selects the entry whose FileName equals the returned path;
        /// if no entry matches, the selection becomes null.
        /// </summary>
        public void ImportNewFirmware()
        {
            string firmwarePath;
            if (!InitializationUtils.ImportNewFirmware(LocalizationManager.GetResource<string>(Helper.LocalizationSource, "LotoFirmwareFileFilter"), DSPInitContext.Instance.Session.SelectedDevice.DspType, out firmwarePath))
                return;

            updateFirmwares();
            SelectedFirmware = m_availableFirmwares.FirstOrDefault(fw => fw.FileName == firmwarePath);
        }

        /// <summary>
        /// A known custom model with the same UniqueId wins. Otherwise a non-blank ModelUniqueID is
        /// parsed as a configuration string, and the stored linear sensitivity is converted back to
        /// dBu. OnlyFirmwareUpdate is set before SkipFirmwareUpdate, so the file's skip flag is
        /// what remains, provided skipping is allowed. The firmware is taken only when the file
        /// does not skip the update.
        /// </summary>
        private void setDspSettings(DSPInitSettings settingsToApply)
        {
            var customModel = AvailableCustomModels.FirstOrDefault(cm => cm.UniqueId == settingsToApply.ModelUniqueID);
            if (customModel != null)
            {
                SelectedCustomModel = customModel;
            }
            else if (!string.IsNullOrWhiteSpace(settingsToApply.ModelUniqueID))
            {
                fillSettingsFromCustomConfiguration(settingsToApply.ModelUniqueID);
                GlobalSensivity = Convert.ToInt32(ConversionHelper.LinearVToDbu(settingsToApply.GlobalSensitivity));
            }

            OnlyFirmwareUpdate = settingsToApply.OnlyFirmwareUpdate;
            SkipFirmwareUpdate = settingsToApply.SkipFirmwareUpdate;
            IsUserInteractionDisplay = settingsToApply.IsUserInteractionDisplay;

            if (!settingsToApply.SkipFirmwareUpdate)
                SelectedFirmware = settingsToApply.FirmwareInfo;
        }

        /// <summary>
        /// Takes the model id from the selected custom model or, once outputs are configured,
        /// composes it from the Dante flag, analog source count, AES3 flag, DSP type number,
        /// m_uniqueID and the output mode values of ways 0 and 2. For a non-Dante device with one
        /// source, no AES3, DSP type 3, key "1_0_2" and modes 0 and 1, the result is
        /// "ND_1_0_3_1_0_2_0_1". The modules, linear sensitivity and linear gains are filled only
        /// when outputs are configured.
        /// </summary>
        private DSPInitSettings getInitSettings()
        {
            var settings = new DSPInitSettings();

            if (SelectedCustomModel != null)
            {
                settings.ModelUniqueID = SelectedCustomModel.UniqueId;
            }
            else if (m_outConfigurated)
            {
                // OutputMode.Value.Value reads the integer value of the mode, so ways 0 and 2 must
                // have a mode set here.
                settings.ModelUniqueID =
                    $"{(DSPInitContext.Instance.Session.SelectedDevice.IsDante ? "D" : "ND")}_{AnalogSourceCount}_{(HasAES3 ? 1 : 0)}_{(int) DSPInitContext.Instance.Session.SelectedDevice.DspType}_{m_uniqueID}_{m_configurationDetailed[0].OutputMode.Value.Value}_{m_configurationDetailed[2].OutputMode.Value.Value}";
            }

            if (m_outConfigurated)
            {
                settings.HasAES3 = HasAES3;
                settings.IsUserInteractionDisplay = IsUserInteractionDisplay;
                settings.LotoModules.Clear();
                settings.LotoModules.Add(m_configurationDetailed[0].OutputMode.Value.Value);
                settings.LotoModules.Add(m_configurationDetailed[2].OutputMode.Value.Value);
                settings.GlobalSensitivity = ConversionHelper.DbuVToLinear((double)GlobalSensivity);
                settings.Gains.Add(ConversionHelper.DbToLinear(m_configurationDetailed[0].Gain));
                settings.Gains.Add(ConversionHelper.DbToLinear(m_configurationDetailed[2].Gain));
                settings.OutConfigurationsDetailed = ConfigurationDetailed.ToList();
            }

            settings.OnlyFirmwareUpdate = OnlyFirmwareUpdate;
            settings.SkipFirmwareUpdate = SkipFirmwareUpdate;

            if (!SkipFirmwareUpdate)
                settings.FirmwareInfo = SelectedFirmware;

            return settings;
        }

        /// <summary>
        /// Stores the settings on the session as the wizard advances, replacing the form gains with
        /// computed ones. For a way with a known hardware model, the gain in dB is the hardware
        /// sensitivity minus the way gain minus GlobalSensivity: 10, 2 and 4 give 4 dB, which is
        /// stored as a linear value. Without a model, the gain is the negated way gain. Each way
        /// gain also goes to Compensations, one entry for way 0 and then one for way 2.
        /// </summary>
        public override void OnMovingNext()
        {
            base.OnMovingNext();
            var settings = getInitSettings();
            settings.Gains.Clear();
            if (m_configurationDetailed[0].Model.HasValue)
            {
                double absV1 =
                    (double)
                    PowersoftSDK.ArmoniaProMan.Common.Converters.EnumToHardwareSensitivityConverter.Default.Convert(
                        m_configurationDetailed[0].Model.Value, null, null, null);
                settings.Compensations.Add(ConversionHelper.DbToLinear(m_configurationDetailed[0].Gain));
                settings.Gains.Add(ConversionHelper.DbToLinear(absV1 - m_configurationDetailed[0].Gain - GlobalSensivity));

                // The model of way 2 is checked only when way 0 has a model. If way 0 has none,
                // both modules use the negated-gain form.
                if (m_configurationDetailed[2].Model.HasValue)
                {
                    double absV2 =
                        (double)
                        PowersoftSDK.ArmoniaProMan.Common.Converters.EnumToHardwareSensitivityConverter.Default.Convert(
                            m_configurationDetailed[2].Model.Value, null, null, null);

                    settings.Compensations.Add(ConversionHelper.DbToLinear(m_configurationDetailed[2].Gain));
                    settings.Gains.Add(
                        ConversionHelper.DbToLinear(absV2 - m_configurationDetailed[2].Gain - GlobalSensivity));
                }
                else
                {
                    settings.Compensations.Add(ConversionHelper.DbToLinear(m_configurationDetailed[2].Gain));
                    settings.Gains.Add(ConversionHelper.DbToLinear(-1 * m_configurationDetailed[2].Gain));
                }
            }
            else
            {
                settings.Compensations.Add(ConversionHelper.DbToLinear(m_configurationDetailed[0].Gain));
                settings.Compensations.Add(ConversionHelper.DbToLinear(m_configurationDetailed[2].Gain));

                settings.Gains.Add(ConversionHelper.DbToLinear(-1 * m_configurationDetailed[0].Gain));
                settings.Gains.Add(ConversionHelper.DbToLinear(-1 * m_configurationDetailed[2].Gain));
            }

            DSPInitContext.Instance.Session.CurrentSettings = settings;
        }

        public void Next()
        {
            ((RootShellPaneViewModel)m_Root).MoveNext();
        }

        /// <summary>
        /// Fills the four ways from the amp slots. The map gives each way its slot: 1 amp puts
        /// every way on slot 0, 2 amps put ways 0 and 1 on slot 0 and ways 2 and 3 on slot 1, 3
        /// amps give 0,1,2,0, and 4 amps give 0 to 3. Any other count throws. Every referenced slot
        /// needs both a model and a configuration, or reading .Value throws.
        /// </summary>
        public void ApplyConfiguration()
        {
            List<int> args;
            switch (m_totalAmpsConnected)
            {
                case 1:
                    args = new List<int> { 0, 0, 0, 0 };
                    break;
                case 2:
                    args = new List<int> { 0, 0, 1, 1 };
                    break;
                case 3:
                    args = new List<int> { 0, 1, 2, 0 };
                    break;
                case 4:
                    args = new List<int> { 0, 1, 2, 3 };
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // For example, 2 amps with models 0 and 1, both with configuration 2, give
            // "2_0_2_1_2". Slots missing either value are left out of the key.
            m_uniqueID = m_totalAmpsConnected.ToString();
            foreach (var configuration in Configuration.Where(c => c.AmpModel.HasValue && c.AmpConfiguration.HasValue))
            {
                m_uniqueID += $"_{(int)configuration.AmpModel.Value}_{(int)configuration.AmpConfiguration.Value}";
            }

            // Ways are reset before the table is applied. This also resets the sensitivity to 4
            // and leaves OutConfigurated false until the end of this method.
            ClearConfiguration();

            foreach (var outConfigurationDetailed in m_configurationDetailed)
            {
                applyConfigurationPerWay(m_totalAmpsConnected, Configuration[args[outConfigurationDetailed.Index]].AmpModel.Value,
                    Configuration[args[outConfigurationDetailed.Index]].AmpConfiguration.Value,
                    outConfigurationDetailed);
            }

            OutConfigurated = true;
        }

        /// <summary>
        /// Resets every way and the sensitivity and marks the outputs as not configured. That
        /// blocks SaveSettings and leaves getInitSettings without module data.
        /// </summary>
        public void ClearConfiguration()
        {
            foreach (var outConfigurationDetailed in m_configurationDetailed)
            {
                outConfigurationDetailed.Reset();
            }
            GlobalSensivity = 4;
            OutConfigurated = false;
        }

        /// <summary>
        /// Copies one way's entry from m_combo, looked up by amp count, amp model, amp
        /// configuration and way index. The first available mode becomes the current mode, so the
        /// table must give at least one. Setting OutputMode and Gain fires the pair handler, which
        /// may adjust the partner way.
        /// </summary>
        private void applyConfigurationPerWay(int ampN, LotosAmpModelsEnum model, LotosAmpConfigurationsEnum config, OutConfigurationDetailed way)
        {
            var consideredConfigurationWay = m_combo[ampN][model][config][way.Index];

            way.Configuration = consideredConfigurationWay.Configuration;
            way.AvailableOutputModes.AddRange(consideredConfigurationWay.AvailableOutputModes);
            way.OutputMode = way.AvailableOutputModes.First();
            way.Model = consideredConfigurationWay.Model;
            way.ArmoniaValues = consideredConfigurationWay.ArmoniaValues;
            way.Gain = consideredConfigurationWay.Gain;
        }

        /// <summary>
        /// Applies a configuration string to the form in this order: AES3 flag, analog source
        /// count, amp count, amp slots, then ApplyConfiguration. DspType, Module0 and Module1 must
        /// also be present. A missing or unconvertible key clears SelectedCustomModel and stops,
        /// leaving in place the values applied before it.
        /// </summary>
        private void fillSettingsFromCustomConfiguration(string configuration)
        {
            var input = Utils.ParseLotoConfiguration(configuration);
            if (input == null)
            {
                SelectedCustomModel = null;
                return;
            }

            if (!input.TryGetValueAndConvert("HasAES3", out bool hasAES3))
            {
                SelectedCustomModel = null;
                return;
            }

            HasAES3 = hasAES3;

            if (!input.TryGetValueAndConvert("AnalogSourceCount", out int analogSourceCount))
            {
                SelectedCustomModel = null;
                return;
            }

            AnalogSourceCount = analogSourceCount;

            if (!input.TryGetValueAndConvert("TotalAmpsConnected", out int ampCount))
            {
                SelectedCustomModel = null;
                return;
            }

            TotalAmpsConnected = ampCount;


            if (!input.TryGetValueAndConvert("DspType", out DspType dspType))
            {
                SelectedCustomModel = null;
                return;
            }

            if (!input.TryGetValueAndConvert("Configuration", out IList<OutConfiguration> conf))
            {
                SelectedCustomModel = null;
                return;
            }

            if (!input.TryGetValueAndConvert("Module0", out int mod0))
            {
                SelectedCustomModel = null;
                return;
            }

            if (!input.TryGetValueAndConvert("Module1", out int mod1))
            {
                SelectedCustomModel = null;
                return;
            }

            int i = 0;
            // Slots are copied by position from the stored list, starting at slot 0.
            foreach (var t in conf)
            {
                Configuration[i].AmpModel = t.AmpModel;
                Configuration[i].AmpConfiguration = t.AmpConfiguration;
                i++;
            }

            ApplyConfiguration();


            if (TotalAmpsConnected == 1 && mod1 == 1)
            {
                //overriding the setting since in the predefined configuration the second mode is overwritten
                m_configurationDetailed[2].OutputMode = new SerializableKeyValuePair<WayMode, int>() { Key = WayMode.Bridge, Value = 1 };
                m_configurationDetailed[3].OutputMode = new SerializableKeyValuePair<WayMode, int>() { Key = WayMode.Bridge, Value = 1 };
            }
        }

        #endregion

        #region ICommands
        /// <summary>
        /// Loads settings from a file the user picks, for the session model and DSP type, and
        /// applies them. A rejected file shows an error box and leaves the form unchanged.
        /// </summary>
        public void ImportSettings()
        {
            var fileDialog = new OpenFileDialog
            {
                Filter = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "OEM_InitializationSelectionSaveSettingsFileFilter"),
                Title = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "OEM_InitializationSelectionLoadSettingsFileTitle"),
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = false,
                ValidateNames = true
            };

            if (fileDialog.ShowDialog() != true)
                return;

            var settingsToApply = new DSPInitSettings();
            if (DSPInitContext.Instance.LoadSettings(DSPInitContext.Instance.Session.PowersoftModel,
                DSPInitContext.Instance.Session.SelectedDevice.DspType, fileDialog.FileName, out settingsToApply))
            {
                setDspSettings(settingsToApply);
            }
            else
            {
                IoC.Get<IWindowManagerEx>().ShowMessageBox(this,
                    "The selected file is either invalid or is not referring to the selected model. Please select a new one and try again.",
                    "Save model", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Saving needs configured outputs. The saved settings hold the form values from
        /// getInitSettings, not the recomputed gains that OnMovingNext stores. Nothing is written
        /// if the dialog is cancelled.
        /// </summary>
        public void SaveSettings()
        {
            var windowManager = IoC.Get<IWindowManagerEx>();

            if (!OutConfigurated)
            {
                windowManager.ShowMessageBox(this, "Please select your configuration first", "Configuration Save", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            DSPInitSettings settings = getInitSettings();

            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "OEM_InitializationSelectionSaveSettingsFileFilter"),
                Title = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "OEM_InitializationSelectionSaveSettingsFileTitle"),
                ValidateNames = true
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                DSPInitContext.Instance.SaveSettings(DSPInitContext.Instance.Session.PowersoftModel, settings,
                    DSPInitContext.Instance.Session.SelectedDevice.DspType, saveFileDialog.FileName);
            }
        }
        #endregion
    }
}
