/*
 * Tracks devices found by network discovery and decides which of them are shown as visible to the
 * user. Discovery() resets the host's communication manager, rewires its event handlers and then
 * starts both device and WIZnet discovery. OnRemoteEntityFound wraps each new entity in a
 * DeviceViewModel on the UI cycle, attaches a MAC address from the WIZnet cache and adds it to the
 * device list. CommunicationManager_MessageReceived later fills in DSP type, model name and
 * serials, and checks whether the logged-in company may manage the device, caching that answer per
 * company. m_devicesLock guards the device list, and m_deviceManageableLocker guards the
 * permission cache.
 */
using Caliburn.Micro;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.Common.Adau.Operations;
using PowersoftSDK.Audio.Common.DSP4.Operations;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Audio.Protocols.Flexa.Messages.Incoming;
using PowersoftSDK.Entities;
using PowersoftSDK.MVVM.Windows.Extensions;
using PowersoftSDK.Network.EventArguments;
using PowersoftSDK.Network.Helpers.WIZnet;
using PowersoftSDK.WebSDK.OEM.Enums;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using PowersoftSDK.WebSDK.OEM.Models;
using System;
using System.Text;
using System.Threading.Tasks;

using System.Collections.Generic;
using System.Linq;
using PowersoftSDK.Network.Messages;
using System.Text.RegularExpressions;

using ArmoniaProManager.Plugin.DSPInit.Device;
using ArmoniaProManager.Plugin.DSPInit.RootShell;
using OemDevice = PowersoftSDK.WebSDK.OEM.Enums.Device;
using LogManager = PowersoftSDK.Diagnostics.Logging.LogManager;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels
{
    public class DiscoveryManager : PropertyChangedBase
    {
        public delegate void DeviceSelectedHandler(DeviceViewModel device, EventArgs e);

        /// <summary>
        /// Raised from the SelectedDevice setter with the new value, which may be null.
        /// </summary>
        public event DeviceSelectedHandler? DeviceSelected;

        private IAudioPluginHost m_host;
        private RootShellPaneViewModel m_Root;
        /// <summary>
        /// Every device reported by the communication manager, visible or not; reads and writes go
        /// through m_devicesLock.
        /// </summary>
        private BindableCollection<DeviceViewModel> m_devices = null!;
        /// <summary>
        /// Filled lazily by the VisibleDevices getter; devices leave it only in
        /// OnRemoteEntityRemoved.
        /// </summary>
        private BindableCollection<DeviceViewModel> m_visibleDevices;

        private object m_devicesLock = null!;

        private DeviceViewModel? m_SelectedDevice;

        /// <summary>
        /// Maps a device UniqueId to its latest discovery string; FillInfos only overwrites entries
        /// whose key is already present.
        /// </summary>
        private Dictionary<string, string> DeviceInfo { get; set; }

        public BindableCollection<DeviceViewModel> Devices
        {
            get
            {
                return m_devices;
            }

            set
            {
                // Swapping the collection under the lock keeps handlers that search m_devices from
                // seeing a half-assigned reference; VisibleDevices is notified too because its
                // content derives from this list.
                if (m_devices != value)
                {
                    lock (m_devicesLock)
                    {
                        m_devices = value;
                    }

                    NotifyOfPropertyChange(() => Devices);
                    NotifyOfPropertyChange(() => VisibleDevices);
                }
            }
        }

        public BindableCollection<DeviceViewModel> VisibleDevices
        {
            get
            {
                // Appends each device that has become visible and is not yet listed, so a read
                // after a discovery message picks up newly visible devices. The getter never
                // removes entries, and it reads m_devices without taking m_devicesLock.
                foreach (DeviceViewModel device in m_devices)
                {
                    if (!m_visibleDevices.Contains(device) && device.Visibile)
                        m_visibleDevices.Add(device);
                }
                return m_visibleDevices;
            }
        }

        public DeviceViewModel? SelectedDevice
        {
            get
            {
                return m_SelectedDevice;
            }

            set
            {
                // Change notification and DeviceSelected are raised on every assignment, even when
                // the value is unchanged.
                m_SelectedDevice = value;
                NotifyOfPropertyChange(() => SelectedDevice);
                if (DeviceSelected != null)
                {
                    DeviceSelected(m_SelectedDevice, new EventArgs());
                }
            }
        }

        public List<ModelData> KnownModels
        {
            get
            {
                return m_Root.KnownModels;
            }
        }

        private readonly object m_deviceManageableLocker = new object();
        /// <summary>
        /// Permission cache: company id, then discovery string, then the UTC time until which the
        /// device may be managed. DateTime.MinValue records a denial, because it never compares
        /// later than the current time.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<string, DateTime>> m_deviceManageable = new Dictionary<Guid, Dictionary<string, DateTime>>();

        /// <summary>
        /// Matches vendor strings of the form |a|b_c|d where the pipe closing the underscore field
        /// is not preceded by ND: "|X|ACME_1|S" matches, while "|X|ACME_ND|S" does not.
        /// </summary>
        private readonly Regex m_regex3rdCustomModel = new("^\\|.*\\|.*_.*(?<!ND)\\|.*$");

        public DiscoveryManager(RootShellPaneViewModel root, IAudioPluginHost host)
        {
            m_Root = root;
            m_host = host;
            m_devices = new BindableCollection<DeviceViewModel>();
            m_visibleDevices = new BindableCollection<DeviceViewModel>();
            m_devicesLock = new object();
            DeviceInfo = new Dictionary<string, string>();
        }

        public async Task Discovery()
        {
             // Handlers must be attached before discovery starts, or early RemoteEntityFound
             // events would be missed.
             await InitializeAudioHost();

            // Started as a separate task and not awaited, so Discovery returns without waiting for
            // device discovery to finish.
            Task.Factory.StartNew(() => m_host.AudioSystem.CommunicationManager.Discovery());
            // Fills the WIZnet device cache that OnRemoteEntityFound and
            // WIZnetManager_OnWiznetUpdated use to resolve MAC addresses.
            WIZnetManager.Discovery(false);
        }

        private async Task InitializeAudioHost()
        {
            LogManager.WriteInformation("[Host] InitializeAudioHost DiscoveryManager");

            // Restarts the communication manager and resets the audio system, then waits 3 seconds
            // before any handler is attached.
            m_host.AudioSystem.CommunicationManager.Stop();
            m_host.AudioSystem.CommunicationManager.Start();

            m_host.AudioSystem.Reset();

            await Task.Delay(3000);

            // Each handler is removed before it is added, so calling Discovery repeatedly leaves
            // exactly one subscription per event.
            m_host.AudioSystem.CommunicationManager.RemoteEntityFound -= OnRemoteEntityFound;
            m_host.AudioSystem.CommunicationManager.RemoteEntityFound += OnRemoteEntityFound;

            m_host.AudioSystem.CommunicationManager.RemoteEntityRemoved -= OnRemoteEntityRemoved;
            m_host.AudioSystem.CommunicationManager.RemoteEntityRemoved += OnRemoteEntityRemoved;

            m_host.AudioSystem.CommunicationManager.MessageReceived -= CommunicationManager_MessageReceived;
            m_host.AudioSystem.CommunicationManager.MessageReceived += CommunicationManager_MessageReceived;

            m_host.AudioSystem.CommunicationManager.InvalidMessageReceived -= OnInvalidMessageReceived;
            m_host.AudioSystem.CommunicationManager.InvalidMessageReceived += OnInvalidMessageReceived;

            WIZnetManager.OnWiznetUpdated -= WIZnetManager_OnWiznetUpdated;
            WIZnetManager.OnWiznetUpdated += WIZnetManager_OnWiznetUpdated;

            // Only the link managers present at this moment get the DataSent handler.
            foreach (var linkManager in m_host.AudioSystem.CommunicationManager.LinkManagers)
            {
                linkManager.Value.DataSent -= OnDataSent;
                linkManager.Value.DataSent += OnDataSent;
            }
        }

        /// <summary>
        /// Converte uno spazio di indirizzi MAC fisici in una stringa con formattazione canonica.
        /// </summary>
        /// <param name="mac">Il indirizzo mac fisico</param>
        /// <returns>Un <see cref="String"/> contenente la formattazione canonica dello spazio di indirizzi</returns>
        private static String PhisicalAddressToFormattedString(System.Net.NetworkInformation.PhysicalAddress mac)
        {
            if (mac != null)
            {
                // Each byte becomes two uppercase hex digits joined by colons, for example bytes
                // 00 1A 2B 3C 4D 5E give "00:1A:2B:3C:4D:5E"; a null address gives an empty
                // string.
                return string.Join(":", mac.GetAddressBytes().Select(varByte => varByte.ToString("X2")));
            }
            else
                return string.Empty;
        }

        private void WIZnetManager_OnWiznetUpdated(object? sender, PowersoftSDK.Network.Helpers.WIZnet.Models.WIZnet e)
        {
            if (e.IpAddress == null)
                return;

            lock (m_devicesLock)
            {
                try
                {
                    var device = m_devices.FirstOrDefault(device => device.CommunicationId.Contains(e.IpAddress.ToString() + ":"));

                    if (device != null)
                        device.UpdateMacAddress(PhisicalAddressToFormattedString(e.MacAddress));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Only LOTO ids are prefixed before the model manager lookup: "ABC" becomes "DLPXABC",
        /// while ids of other DSP types pass through unchanged.
        /// </summary>
        private string getPowersoftUniqueId(DspType dspType, string uniqueId)
        {
            if (dspType == DspType.LOTO)
                return "DLPX" + uniqueId;
            return uniqueId;
        }

        /// <summary>
        /// Handles discovery messages for devices already in the list, updating their description
        /// and deciding their visibility.
        /// </summary>
        private void CommunicationManager_MessageReceived(object? sender, IncomingMessageReceivedEventArgs e)
        {
            if (e.Message is not IDSPModelAwareMessage message)
                return;

            var messageDiscoveryInfo = message as GetDiscoveryInfoResponse;

            // Make sure we are managing that already.
            DeviceViewModel? viewModel;

            // Only the lookup runs under the lock; the rest of the method mutates the view model
            // outside it.
            lock (m_devicesLock)
                viewModel = m_devices.FirstOrDefault(x => string.Equals(x.Entity.UniqueId, e.Entity.UniqueId));

            if (viewModel == null)
                return;

            // When the company lacks the Prisma or Flexa option, the message is ignored and the
            // device keeps its previous state.
            if (message.DspModel == DspType.PRISMA && !IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.IsOptionEnabled(UserOptions.OPTION_PRISMA_APP))
                return;

            if (message.DspModel == DspType.FLEXA && !IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.IsOptionEnabled(UserOptions.OPTION_FLEXA_APP))
                return;

            viewModel.DspType = message.DspModel;

            if (viewModel.DspType == DspType.ADAU)
            {
                // An ADAU device whose discovery string begins, case-insensitively, with
                // "components|active|unknownmodel" is labelled as an unknown model.
                if (((IDiscoveryStringAwareMessage)message).DiscoveryString.ToLower().StartsWith("components|active|unknownmodel"))
                {
                    viewModel.ModelName = "Unknown Model";
                }
            }

            // Stays empty when the vendor string is missing or has fewer than four pipe-separated
            // fields, and it is still passed to CanIManageThisModel in that case.
            string uniqueIdFromMSG = "";
            if ((viewModel.DspType == DspType.LOTO || viewModel.DspType == DspType.TTM) && messageDiscoveryInfo != null)
                viewModel.IsDante = messageDiscoveryInfo.DanteBoardAvailability;


            if (message is IPowersoftSerialAwareMessage serialMsg)
                viewModel.PowersoftSerial = serialMsg.PowersoftSerial;

            // A device without a vendor string becomes visible immediately and skips the
            // permission check below.
            if (string.IsNullOrEmpty(message.VendorString))
            {
                viewModel.Visibile = true;
            }
            else
            {
                // The leading pipe yields an empty first field: "|A|B|C" splits into "", "A", "B",
                // "C", so index 2 is the unique id "B" and index 3 is the serial "C".
                var splittedVendorString = message.VendorString.Split('|');
                if (splittedVendorString.Length >= 4)
                {
                    uniqueIdFromMSG = splittedVendorString[2];
                    // A LOTO device reporting an empty manufacturer id gets an empty serial
                    // instead of the vendor field.
                    if (viewModel.DspType == DspType.LOTO && messageDiscoveryInfo != null && messageDiscoveryInfo.ManufacturerId == "")
                        viewModel.Serial = string.Empty;
                    else
                        viewModel.Serial = splittedVendorString[3];

                    // Name lookup falls back in order: a built-in model, a custom model from
                    // settings, the raw id, and then a generic LOTO or TTM label.
                    if (m_host.AudioSystem.ModelManager.TryGetModel(getPowersoftUniqueId(viewModel.DspType, uniqueIdFromMSG), out var model))
                    { //Find Powersoft Model
                        viewModel.ModelName = model.Name;
                    }
                    else
                    { //Find Custom Model
                        viewModel.ModelName = uniqueIdFromMSG;

                        ModelData customModel = SettingsManager.Istance.GetCustomModels(false).FirstOrDefault(p => string.Equals(p.UniqueId, uniqueIdFromMSG));
                        if (customModel != null)
                        {//Find Custom Model in Settings
                            viewModel.ModelName = customModel.Name;
                        }
                        else if (viewModel.DspType == DspType.LOTO)
                        {
                            // The bare DLPX ids, with or without the _ND suffix, are labelled
                            // unknown; any other unresolved LOTO id shows as "LOTO".
                            if (uniqueIdFromMSG == "DLPX" || uniqueIdFromMSG == "DLPX_ND")
                                viewModel.ModelName = "Unknown Model";
                            else
                                viewModel.ModelName = "LOTO";
                        }
                        else if (viewModel.DspType == DspType.TTM)
                        {
                            if (uniqueIdFromMSG == "DTTM12K4-TTM12K4" || uniqueIdFromMSG == "DTTM12K4-TTM12K4_ND" ||
                                uniqueIdFromMSG == "DTTM8K4-TTM12K4" || uniqueIdFromMSG == "DTTM8K4-TTM12K4_ND")
                                viewModel.ModelName = "Unknown Model";
                            else
                                viewModel.ModelName = "TTM";
                        }
                    }
                }
            }

            // The permission check runs only while the device is hidden; once visible, later
            // messages skip it.
            if (!viewModel.Visibile)
            {
                OEMCompany oemComp = IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany;

                bool enableOemForbidden = false;

                string discoveryStringFixed = ((IDiscoveryStringAwareMessage)message).DiscoveryString;
                if (message.DspModel == DspType.LOTO)
                {
                    // For LOTO, the string is split on the 0x1C separator, the sixth field (index
                    // 5) is emptied and the parts are rejoined with no separator. The cache key
                    // therefore does not change when that field changes.
                    discoveryStringFixed = string.Join("", ((IDiscoveryStringAwareMessage)message).DiscoveryString.Split(Encoding.ASCII.GetChars(new byte[] { 0x1C }))
                                        .Select((str, index) => index == 5 ? string.Empty : str).ToArray());
                }

                lock (m_deviceManageableLocker)
                {
                    // On a cache hit the stored expiry is compared with the current UTC time. On a
                    // miss the result is computed once and stored, keeping the timeout when
                    // allowed and MinValue when denied.
                    if (m_deviceManageable.ContainsKey(oemComp.CompanyId) && m_deviceManageable[oemComp.CompanyId].ContainsKey(discoveryStringFixed))
                    {
                        enableOemForbidden = m_deviceManageable[oemComp.CompanyId][discoveryStringFixed] > DateTime.UtcNow;
                    }
                    else
                    {
                        enableOemForbidden = CanIManageThisModel(viewModel, uniqueIdFromMSG, message.VendorString,
                            discoveryStringFixed, out var timeout);
                        if (!m_deviceManageable.ContainsKey(oemComp.CompanyId))
                            m_deviceManageable.Add(oemComp.CompanyId, new Dictionary<string, DateTime>());
                        m_deviceManageable[oemComp.CompanyId].Add(
                            discoveryStringFixed,
                            enableOemForbidden ? timeout : DateTime.MinValue);
                    }
                }

                if (enableOemForbidden)
                {
                    viewModel.Visibile = true;
                }
                else
                {
                    // A device that may not be managed is removed from the communication manager
                    // rather than left hidden.
                    m_host.AudioSystem.CommunicationManager.RemoveRemoteEntity(e.Entity.UniqueId, false);
                }
            }

            // Prerequisite operations run on every discovery message while the device is
            // connected, not just the first.
            if (viewModel.IsConnected)
                viewModel.DoPrerequisiteOperations();

            NotifyOfPropertyChange(() => VisibleDevices);
        }

        private void OnDataSent(object? sender, DataSentEventArgs e)
        {
        }

        private void OnInvalidMessageReceived(object? sender, InvalidMessageReceivedEventArgs e)
        {
        }

        private void FillInfos(DeviceViewModel device)
        {
            // Adds a handler on each call, so calling this twice for the same device would update
            // the entry twice per operation.
            device.Entity.OperationInvoked += (sender, e) =>
            {
                if (DeviceInfo.ContainsKey(device.UniqueId))
                {
                    if (e.Operation is UpdateDiscoveryInfoOperation)
                    {
                        var updateInfoOperation = (UpdateDiscoveryInfoOperation)e.Operation;
                        DeviceInfo[device.UniqueId] = updateInfoOperation.DiscoveryString;
                    }
                    else if (e.Operation is UpdateDiscoveryInfo)
                    {
                        var updateInfo = (UpdateDiscoveryInfo)e.Operation;
                        DeviceInfo[device.UniqueId] = updateInfo.DiscoveryString;
                    }
                }
            };
        }

        private int GetModulesNumber(DeviceViewModel device)
        {
            // Falls back to one module when no known model's name equals the device's ModelId.
            ModelData model = KnownModels.FirstOrDefault(m => m.Name.Equals(device.ModelId));

            if (model != null)
                return model.ModulesCount;
            else
                return 1;
        }

        private bool CheckIfDeviceIsMineCustomModelByVendorString(string vendorString)
        {
            //|COMPANY_NAME|COMPANY_NAME_ND|
            return (Regex.IsMatch(vendorString,
                "^\\|.*\\|" + IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.ManufacturerCodeDisplayed + "_"));
        }

        private bool CheckIfDeviceIs3rdCustomModelByVendorString(string vendorString)
        {
            // 3rd Party Custom Model
            return m_regex3rdCustomModel.Match(vendorString).Success;
        }

        private bool CheckIfDeviceIsPowersoftCustomModel(DeviceViewModel viewModel, string uniqueIdFromMSG)
        {
            //DLPX Powersoft Custom Models
            if (viewModel.DspType == DspType.LOTO)
            {
                // Besides the bare DLPX ids, accepts D or ND followed by one or more _number
                // groups, such as "D_1" or "ND_2_3", but not "D" alone.
                if ((uniqueIdFromMSG == "DLPX" || uniqueIdFromMSG == "DLPX_ND") || Regex.IsMatch(uniqueIdFromMSG, "^N?D(_\\d+)+$"))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns whether the current company may manage the device. Timeout is set to MaxValue,
        /// or to 30 minutes from now for third-party models, and it is stored in the cache only
        /// when the result is true.
        /// </summary>
        private bool CanIManageThisModel(DeviceViewModel model, string uniqueIdFromVendorString, string vendorString, string discoveryString, out DateTime timeout)
        {
            timeout = DateTime.MaxValue;

            if (IoC.Get<IOemLoginManager>().CurrentWorkspace == null)
                return false;

            bool isMineCustomModelByVendorString = CheckIfDeviceIsMineCustomModelByVendorString(vendorString);

            // The three flags are mutually exclusive and exactly one is true; a vendor string that
            // is neither the company's own nor third-party counts as a Powersoft custom model.
            bool is3rdDevicesCustomModelByVendorString = !isMineCustomModelByVendorString &&
                                                         CheckIfDeviceIs3rdCustomModelByVendorString(vendorString) &&
                                                         !CheckIfDeviceIsPowersoftCustomModel(model, uniqueIdFromVendorString);

            bool isPowersoftCustomModel = !isMineCustomModelByVendorString && !is3rdDevicesCustomModelByVendorString;

            // Each DSP family requires its own company option, and the default case covers every
            // other type. UNKNOWN is listed after default but still matches its own case, so it
            // needs no option.
            switch (model.DspType)
            {
                case DspType.VIDEOMOD:
                case DspType.AUDIOMOD:
                    if (!IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.IsOptionEnabled(UserOptions.OPTION_MOD_APP))
                        return false;
                    break;
                case DspType.PRISMA:
                    if (!IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.IsOptionEnabled(UserOptions.OPTION_PRISMA_APP))
                        return false;
                    break;
                case DspType.FLEXA:
                    if (!IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.IsOptionEnabled(UserOptions.OPTION_FLEXA_APP))
                        return false;
                    break;
                case DspType.LOTO:
                case DspType.DSPL:
                case DspType.TTM:
                    if (!IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.IsOptionEnabled(UserOptions.OPTION_REMOTECONTROL_APP))
                        return false;
                    break;
                default:
                    if (!IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.IsOptionEnabled(UserOptions.OPTION_HELLOFRIEND_APP))
                        return false;
                    break;

                case DspType.UNKNOWN:
                    break;
            }

            // Flexa devices go through the cloud serial check unless they are third-party models,
            // which are checked by the cloud call further down.
            if (!is3rdDevicesCustomModelByVendorString && model.DspType == DspType.FLEXA &&
                !IoC.Get<ICloudDataManager>().SecurityCheck(OemDevice.FLEXA, model.PowersoftSerial))
                return false;

            if (is3rdDevicesCustomModelByVendorString)
                timeout = DateTime.UtcNow.AddMinutes(30);

            bool apiVal = false;
            // Third-party devices are allowed only when the cloud approves them. An UNKNOWN
            // third-party device therefore always returns false, since all three terms of the
            // result are false. DSP types without a mapping below are sent as OemDevice.None.
            if (is3rdDevicesCustomModelByVendorString && model.DspType != DspType.UNKNOWN)
            {
                //Fill Target DSP Enum
                OemDevice targetDsp = OemDevice.None;
                switch (model.DspType)
                {
                    case DspType.PRISMA:
                    case DspType.LOTO:
                    case DspType.TTM:
                        targetDsp = OemDevice.OMNIA;
                        break;
                    case DspType.VIDEOMOD:
                        targetDsp = OemDevice.VIDEOMOD;
                        break;
                    case DspType.AUDIOMOD:
                        targetDsp = OemDevice.AUDIOMOD;
                        break;
                    case DspType.FLEXA:
                        targetDsp = OemDevice.FLEXA;
                        break;
                }

                // The discovery string and vendor string are joined by sixteen '#' characters into
                // the single value sent to the cloud.
                var discoveryInfo = string.Format("{0}################{1}", discoveryString, vendorString);
                apiVal = IoC.Get<ICloudDataManager>().CanIManageSomeoneElseDsp(targetDsp, discoveryInfo);
            }

            // Once the option gates pass, any device that is not third-party is always allowed,
            // because one of the last two flags is true.
            return apiVal || isMineCustomModelByVendorString || isPowersoftCustomModel;
        }

        private void OnRemoteEntityFound(object? sender, RemoteEntityFoundEventArgs e)
        {
            // Runs on the next UI cycle so the bound collections are changed from the UI thread.
            // The entity is wrapped and gets its MAC address before it is added to the list.
            Task.Factory.StartOnNextUiCycle(() =>
            {
                var device = new DeviceViewModel(e.Entity);
                try
                {
                    //We have to find first mac address
                    var wiznet = WIZnetManager.WiznetDevices.Values.FirstOrDefault(item =>
                                                               item.IpAddress != null &&
                                                               e.Entity.CommunicationId.Contains(item.IpAddress.ToString() + ":"));

                    if (wiznet != null)
                        device.UpdateMacAddress(PhisicalAddressToFormattedString(wiznet.MacAddress));
                }
                catch (Exception)
                {
                }

                // Hooked before the device enters the list, so no operation slips past the handler
                // once the device is reachable.
                FillInfos(device);

                lock (m_devicesLock)
                {
                    m_devices.Add(device);
                }

                NotifyOfPropertyChange(() => Devices);
                NotifyOfPropertyChange(() => VisibleDevices);
            });
        }

        private void OnRemoteEntityRemoved(object? sender, RemoteEntityRemovedEventArgs e)
        {
            lock (m_devicesLock)
            {
                // Lookup is by the view model's UniqueId, whereas the discovery handler matches on
                // Entity.UniqueId.
                var device = m_devices.FirstOrDefault(x => string.Equals(x.UniqueId, e.Entity.UniqueId));

                device?.Dispose();
                m_devices.Remove(device);
                // Reading VisibleDevices first syncs it from m_devices, which no longer holds the
                // device, so the following Remove clears the only remaining reference.
                VisibleDevices.Remove(device);
            }

            NotifyOfPropertyChange(() => Devices);
        }
    }
}
