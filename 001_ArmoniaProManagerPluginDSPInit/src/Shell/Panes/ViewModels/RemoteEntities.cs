/*
 * Runs the wizard step where the user opens links on local interfaces and picks a discovered
 * remote device. The constructor wires a NetworkManager and a DiscoveryManager, and moving on
 * stays blocked until a device with a known DSP type is selected. Each activation clears the audio
 * system and refreshes interfaces. When remote control is enabled, it opens all interfaces and
 * starts discovery. A preset device is then matched against visible devices by MAC or
 * communication ID, selected, and the wizard advances once that device is connected.
 */
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Device;
using ArmoniaProManager.Plugin.DSPInit.Localization;
using ArmoniaProManager.Plugin.DSPInit.RootShell;
using Caliburn.Micro;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Entities;
using PowersoftSDK.MVVM.Windows.Extensions;
using PowersoftSDK.Network.EventArguments;
using PowersoftSDK.UI.ViewModels.WizardShell;
using PowersoftSDK.UI.WizardShell;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels
{
    public class RemoteEntities : WizardShellPane
    {

        #region fields and properties

        public string RetryLabel { get; set; }
        public string DiscoveryLabel { get; set; }
        public string SelectAllLabel { get; set; }
        public string DeviceHeader { get; set; }
        public string ModelIdHeader { get; set; }
        public string CommunicationIdHeader { get; set; }
        NetworkManager m_networkManager;
        public NetworkManager NetworkManagerControl
        {
            get { return m_networkManager; }
            set
            {
                m_networkManager = value;
                NotifyOfPropertyChange(() => NetworkManagerControl);
            }
        }

        DiscoveryManager m_DiscoveryManager;
        public DiscoveryManager DiscoveryManagerControl
        {
            get { return m_DiscoveryManager; }
            set
            {
                m_DiscoveryManager = value;
                NotifyOfPropertyChange(() => DiscoveryManagerControl);
            }
        }

        private readonly IAudioPluginHost m_Host;
        private IAudioPluginHost AudioHost => m_Host;
        /// <summary>
        /// Stands for the discovery polling of the current activation; cleared when the step is left.
        /// </summary>
        private object m_discoveryPolling;
        #endregion

        #region ctor

        /// <summary>
        /// Throws when no host is given. Links are applied right away so discovery has interfaces
        /// to use; ApplyOption works in the background, so links may still be forming when the
        /// constructor returns.
        /// </summary>
        public RemoteEntities(WizardShellPane origin, IAudioPluginHost host) : base(new Guid("{05BAD2E1-DF30-4549-A132-75A9B2DE3A24}"))
        {
            if (host == null)
            {
                throw new InvalidOperationException(PowersoftSDK.Globalization.LocalizationManager.GetResource<string>(Helper.LocalizationSource, "OEM_Error_InvalidApplicationHost"));
            }
            m_Host = host;
            base.Origin = origin;

            m_networkManager = new NetworkManager(m_Host);
            m_networkManager.RefreshAvailableNetworks();
            m_networkManager.ApplyOption();

            m_DiscoveryManager = new DiscoveryManager(m_Root as RootShellPaneViewModel, m_Host);
            m_DiscoveryManager.DeviceSelected += m_DiscoveryManager_DeviceSelected;

            // Starts locked; only the DeviceSelected handler can unlock it.
            m_canMoveNext = false;

            #region localization

            this.SetLocalized(x => x.RetryLabel, Helper.LocalizationSource, "OEM_PickDevices_RetryLabel");
            this.SetLocalized(x => x.DiscoveryLabel, Helper.LocalizationSource, "OEM_PickDevices_DiscoveryLabel");
            this.SetLocalized(x => x.SelectAllLabel, Helper.LocalizationSource, "OEM_PickDevices_SelectAllLabel");

            this.SetLocalized(x => x.DeviceHeader, Helper.LocalizationSource, "OEM_PickDevices_DeviceHeader");
            this.SetLocalized(x => x.ModelIdHeader, Helper.LocalizationSource, "OEM_PickDevices_ModelIdHeader");
            this.SetLocalized(x => x.CommunicationIdHeader, Helper.LocalizationSource, "OEM_PickDevices_CommunicationIdHeader");

            #endregion

            Childrens.Add(new InitializationType(this, m_Host));
        }
        #endregion

        /// <summary>
        /// Allows moving on only for a selected device whose DSP type is known, so deselecting or
        /// picking an unknown type locks the step again.
        /// </summary>
        private void m_DiscoveryManager_DeviceSelected(DeviceViewModel device, EventArgs e)
        {
            CanMoveNext = m_DiscoveryManager.SelectedDevice != null && m_DiscoveryManager.SelectedDevice.DspType != DspType.Unknown;
        }
        public string MoveNextDescription
        {
            get
            {
                return "Move to the next step";
            }
        }
        public string MoveBackDescription
        {
            get
            {
                return "Back to the operation selection";
            }
        }
        public override void OnMovingNext()
        {
            base.OnMovingNext();
            // Stores the chosen device in the shared session context after the base step handling.
            DSPInitContext.Instance.Session.SelectedDevice = m_DiscoveryManager.SelectedDevice;
        }
        bool m_canMoveNext;
        public bool CanMoveNext
        {
            get
            {
                return m_canMoveNext;
            }
            set
            {
                if (m_canMoveNext == value)
                {
                    return;
                }
                m_canMoveNext = value;
                NotifyOfPropertyChange(() => CanMoveNext);
            }
        }
        public override bool IsNecessary()
        {
            return true;
        }
        /// <summary>
        /// This step offers no pane to move back to.
        /// </summary>
        public override IWizardShellPane GetBackMoveWizardPane()
        {
            return null;
        }

        #region Overrides of WizardShellPane

        /// <summary>
        /// Runs on every activation, so each visit starts from an empty audio system and a fresh
        /// interface list.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            this.FindParents<PowersoftSDK.UI.ViewModels.Shell.Shell>(null).FirstOrDefault()?.SetShellCaption("Remote entities");

            m_Host.AudioSystem.Clear();

            m_networkManager.RefreshAvailableNetworks();
            // Detaching before the enabled check prevents a double subscription across repeated
            // activations and leaves the handler off when remote control is disabled.
            m_DiscoveryManager.PropertyChanged -= m_DiscoveryManager_PropertyChanged;

            if (!RemoteControllerContext.Istance.Enable)
                return;

            // Passing the undefined-type entry opens links on every listed interface; First throws
            // if the list holds no such entry.
            m_networkManager.Play(m_networkManager.NetworkInterfaces.First(nic => nic.Type == NICType.undefined));

            m_DiscoveryManager.PropertyChanged += m_DiscoveryManager_PropertyChanged;

            m_DiscoveryManager.Discovery();

            if (RemoteControllerContext.Istance.Device != null)
            {
                // With a preset device, discovery repeats every three seconds on a background task
                // until some device is selected, either by the property handler or by the user, or
                // until this activation ends.
                var polling = m_discoveryPolling = new object();
                Task t = Task.Factory.StartNew(async () =>
                {
                    while (m_DiscoveryManager.SelectedDevice == null && polling == m_discoveryPolling)
                    {
                        await Task.Delay(3000);
                        if (polling == m_discoveryPolling)
                            await m_DiscoveryManager.Discovery();
                    }
                });
            }
        }

        /// <summary>
        /// Reacts only to changes of VisibleDevices. A device matches when its MAC or communication
        /// ID equals the preset value, ignoring case, and a blank preset value is skipped; for
        /// example, a preset with only a communication ID never matches by MAC.
        /// </summary>
        private void m_DiscoveryManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(m_DiscoveryManager.VisibleDevices))
                return;

            if (RemoteControllerContext.Istance.Device == null || m_DiscoveryManager.VisibleDevices == null)
                return;

            var device = m_DiscoveryManager.VisibleDevices.FirstOrDefault(device =>
                (!string.IsNullOrWhiteSpace(RemoteControllerContext.Istance.Device.MacAddress)
                &&
                string.Equals(RemoteControllerContext.Istance.Device.MacAddress, device.MacAddress,
                        StringComparison.CurrentCultureIgnoreCase))
                ||
                (!string.IsNullOrWhiteSpace(RemoteControllerContext.Istance.Device.CommunicationID)
                &&
                string.Equals(RemoteControllerContext.Istance.Device.CommunicationID, device.CommunicationId,
                StringComparison.CurrentCultureIgnoreCase))
                );

            if (device == null)
                return;

            // Detached after the first match so later discovery rounds neither reselect nor
            // advance again.
            m_DiscoveryManager.SelectedDevice = device;

            m_DiscoveryManager.PropertyChanged -= m_DiscoveryManager_PropertyChanged;
            // A device that is already connected advances at once; otherwise the step waits for
            // its Connected event.
            if (device.Entity.IsConnected)
            {
                ((RootShellPaneViewModel)Root).MoveNext();
            }
            else
                device.Entity.Connected += Entity_Connected;
        }

        /// <summary>
        /// Unsubscribes itself so the advance happens once, and hands MoveNext to the UI thread
        /// through Execute.OnUIThread.
        /// </summary>
        private void Entity_Connected(object sender, RemoteEntityConnectedEventArgs e)
        {
            e.Entity.Connected -= Entity_Connected;
            Execute.OnUIThread(((RootShellPaneViewModel)Root).MoveNext);
        }

        /// <summary>
        /// Detaching here stops discovery updates that arrive after leaving the step, and a later
        /// connection of the matched device, from selecting a device or advancing the wizard; the
        /// discovery polling ends too. OnActivate starts them again.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            m_DiscoveryManager.PropertyChanged -= m_DiscoveryManager_PropertyChanged;
            if (m_DiscoveryManager.SelectedDevice != null)
                m_DiscoveryManager.SelectedDevice.Entity.Connected -= Entity_Connected;
            m_discoveryPolling = null;
            base.OnDeactivate(close);
        }


        #endregion

        public void OnKeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Gives keyboard focus to the element that raised Loaded; the cast throws if that source
        /// is not a Button.
        /// </summary>
        public void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ((Button)e.Source).Focus();
        }

    }
}
