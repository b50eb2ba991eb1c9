/*
 * Wraps a RemoteEntity as a bindable device for the UI. The constructor copies identity, model and
 * connection data from the entity and subscribes to its Connected, Disconnected and
 * OperationInvoked events. When the device connects, it sends a type-specific MAC address query,
 * guarded so it is sent once. Operation replies are walked, including nested aggregated
 * operations, to fill MacAddress and to set IdentifyResult when a reply matches the last identify
 * command. Connection changes refresh state on the next UI cycle, and Dispose removes the three
 * event handlers without disposing the entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Caliburn.Micro;
using PowersoftSDK.Audio.Common;
using PowersoftSDK.Audio.Common.Adau;
using PowersoftSDK.Audio.Common.Adau.Commands;
using PowersoftSDK.Audio.Common.Commands;
using PowersoftSDK.Audio.Common.DSP4.Commands;
using PowersoftSDK.Audio.Common.Flexa.Commands;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Audio.Models.Adau.LiteMod;
using PowersoftSDK.Entities;
using PowersoftSDK.Entities.Firmware;
using PowersoftSDK.MVVM.Windows;
using PowersoftSDK.MVVM.Windows.Extensions;
using PowersoftSDK.Network;
using PowersoftSDK.Network.EventArguments;

namespace ArmoniaProManager.Plugin.DSPInit.Device
{
    public class DeviceViewModel : LocalizableChild, IParent<DeviceInfoViewModel>, IDisposable
    {
        /// <summary>
        /// Carries the entity of a device whose ModelId or CommunicationId has just changed.
        /// </summary>
        public class EntityChangedEventArgs : EventArgs
        {
            public readonly RemoteEntity Entity;

            public EntityChangedEventArgs(RemoteEntity entity)
            {
                Entity = entity;
            }
        }

        public delegate void EntityChangedEventHandler(object o, EntityChangedEventArgs e);

        private static readonly FirmwareVersion m_minorFirmwareVersion = new FirmwareVersion(new Version(0, 0, 0, 0), null);
        private string m_CommunicationId;

        private  string m_ModelId;
        private string m_ModelName;
        private bool m_IsConnected;
        private bool m_IsSelected;
        private DspType m_dspType;
        private bool m_canIdentify;
        private string m_macAddress;
        private string m_Serial;
        private string m_powersoftSerial = null;
        private bool m_Visibile;
        /// <summary>
        /// Once set, further calls to DoPrerequisiteOperations return early. It is reset to false
        /// for types that have no query, so a later call can still send one.
        /// </summary>
        private bool m_haveIJustDonePrerequisiteOperations;
        /// <summary>
        /// The last identify command sent. Its CommandId is compared against incoming operations in
        /// handleIdentifyOperation.
        /// </summary>
        private Command m_identiyCommand;

        /// <summary>
        /// Represent the type of device
        /// </summary>
        public DspType DspType
        {
            get { return m_dspType; }
            set
            {
                // There is no equality check here, so every assignment raises a notification, even
                // when the value is unchanged.
                m_dspType = value;
                NotifyOfPropertyChange(()=> DspType);

                // For Kolme, an empty firmware version is parsed again from the entity's firmware
                // string using a LiteModDspL model. This needs Entity to be set already.
                if(DspType == DspType.Kolme && FirmwareVersion == FirmwareVersion.Empty)
                {
                    FirmwareVersion = FirmwareVersionHelper.GetFirmwareVersion(Entity.FirmwareVersionString, new LiteModDspL());
                }
            }
        }

        public DeviceInfoViewModel BaseInfo { get; private set; }

        public DeviceInfoViewModel VendorInfo { get; private set; }

        public bool DecryptFirmware { get; set; }

        public int FirmwareBytesToSkipBeforeDecrypt { get; set; }

        /// <summary>
        /// This property is meant to be used when it is impossible to get an ID from the device
        /// so, what we can do for being sure that we have a unique id for a certain device is to simply show a hardcoded text
        /// on its display and check that the user see it on the real device.
        /// In this way he can confirm the connection or not
        /// </summary>
        public string IdentifyLabel { get; set; }

        public bool IsDante { get; set; }

        /// <summary>
        /// Devices are usually identified by serial or mac address.
        /// With Kolme e Kolme_UL, their serial are not expressed in hexdecimal, instead Mac Address does.
        /// The Serial here is the Serial or the Mac, which allows me to identify the Kolme device for sure
        /// </summary>
        public string MacAddress
        {
            get { return m_macAddress; }
            private set
            {
                if (value == m_macAddress)
                    return;
                m_macAddress = value;
                NotifyOfPropertyChange(() => MacAddress);
            }
        }

        /// <summary>
        /// For human reading this is the serial given by our guy in EU
        /// However it needs to be clear that we need this for identifying devices only in case we aren't able
        /// to retrieve their unique key anyhow (Kolme without hardware manipulations)
        /// </summary>
        public string Serial
        {
            get { return m_Serial; }
            set
            {
                if (value != m_Serial)
                {
                    m_Serial = value;
                    NotifyOfPropertyChange(() => Serial);
                    // UniqueId is refreshed from Entity.UniqueId, not from the new serial, so it
                    // only changes if the entity's own id has changed.
                    UniqueId = Entity.UniqueId;
                }
            }
        }

        public string PowersoftSerial
        {
            get { return m_powersoftSerial; }
            set
            {
                if (m_powersoftSerial == value) return;
                m_powersoftSerial = value;
                NotifyOfPropertyChange(() => PowersoftSerial);
            }
        }

        public string SerialToShow
        {
            get
            {
                // Serial takes priority, and whitespace-only text counts as empty. Example: Serial
                // " " with PowersoftSerial "X1" shows "X1".
                if (!string.IsNullOrWhiteSpace(Serial)) return Serial;
                if (!string.IsNullOrWhiteSpace(PowersoftSerial)) return PowersoftSerial;
                return string.Empty;
            }
        }
        public FirmwareVersion LatestSupportedFirmwareVersion
        {
            get
            {
                switch (DspType)
                {
                    case DspType.KolmeHoneywell:
                    case DspType.TTMXccessSerial:
                        return new FirmwareVersion(new Version(1, 8, 6, 0), null);
                    default:
                        return m_minorFirmwareVersion;
                }
            }
        }

        /// <summary>
        /// Usually the boards have their own serial i.e. gr1E or 230
        /// </summary>
        public BindableCollection<string> BoardSerials { get; private set; }
        
        /// <summary>
        /// false usually means device not found
        /// </summary>
        public bool IdentifyResult
        {
            // Starts true in the constructor. Within this class it is only ever set to true, by a
            // matching identify reply.
            get => m_canIdentify;
            set
            {
                m_canIdentify = value; 
                NotifyOfPropertyChange(() => IdentifyResult);
            }
        }
        
        /// <summary>
        /// call identify on device, implement based on specific device
        /// </summary>
        public void Identify()
        {
            Command identifyCommand;

            // KolmeHoneywell and TTMXccessSerial return before anything is sent, leaving
            // m_identiyCommand unchanged. Any type not listed throws ArgumentOutOfRangeException.
            switch (m_dspType)
            {
                case DspType.KegasDsp:
                    identifyCommand = new IdentifyDevice();
                    break;
                case DspType.KegasAdau:
                case DspType.BabyBot:
                case DspType.KolmeUsb:
                case DspType.LiteMod:
                case DspType.Kolme:
                    identifyCommand = new SetCmdLedBlinkCommand(0, false);
                    break;
                case DspType.KolmeHoneywell:
                case DspType.TTMXccessSerial:
                    return; // not implemented on dsp
                case DspType.FlexaKMDanteMonoChannelAmp:
                case DspType.FlexaUC6Amp:
                case DspType.TTMXccessMezzo:
                case DspType.TTMXccessMezzoV4:
                    identifyCommand = new Blink();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Stored before execution so that a reply arriving through OperationInvoked can be
            // matched by CommandId.
            m_identiyCommand = identifyCommand;
            Entity.ExecuteAsync(identifyCommand);
        }

        
        public event EntityChangedEventHandler EntityChanged;
        
        /// <summary>
        /// let us know which model this device is
        /// </summary>
        public string ModelId
        {
            get { return m_ModelId; }
            private set
            {
                if (!Equals(m_ModelId, value))
                {
                    m_ModelId = value;
                    NotifyOfPropertyChange(() => ModelId);

                    // Raised only when the value differs, and after the property notification. In
                    // the constructor no handler can be attached yet, so nothing is raised there.
                    if (EntityChanged != null)
                        EntityChanged(this, new EntityChangedEventArgs(Entity));
                }
            }
        }

        /// <summary>
        /// let us know which model this device is
        /// </summary>
        public string ModelName
        {
            get { return m_ModelName; }
            set
            {
                if (!Equals(m_ModelName, value))
                {
                    m_ModelName = value;
                    NotifyOfPropertyChange(() => ModelName);
                }
            }
        }

        public bool Visibile
        {
            get { return m_Visibile; }
            set
            {
                // Compares through the getter; assigning the current value is a no-op.
                if (Visibile == value)
                    return;
                m_Visibile = value;
                NotifyOfPropertyChange(() => Visibile);
            }
        }

        public string CommunicationId
        {
            get { return  m_CommunicationId; }
            set
            {
                if (!Equals(m_CommunicationId, value))
                {
                    m_CommunicationId = value;
                    NotifyOfPropertyChange(()=> CommunicationId);

				    // Clearing the id on disconnect also raises EntityChanged if the previous
				    // value was not empty.
				    if (EntityChanged != null)
                        EntityChanged(this, new EntityChangedEventArgs(Entity));
                }
            }
        }

        /// <summary>
        /// Set in the constructor and again whenever Serial changes, both times from
        /// Entity.UniqueId.
        /// </summary>
        public string UniqueId { get; private set; }

        public bool IsConnected
        {
            get { return m_IsConnected; }
            private set
            {
                if (!Equals(m_IsConnected, value))
                {
                    m_IsConnected = value;
                    NotifyOfPropertyChange(() => IsConnected);
                }               
            }
        }

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                if (m_IsSelected ==value)return;
                m_IsSelected = value;
                NotifyOfPropertyChange(()=> IsSelected);
            }
        }

        public FirmwareVersion FirmwareVersion { get; private set; }

        public RemoteEntity Entity { get; private set; }
        public IEntity RawIEntity { get; set; } = null;

        /// <summary>
        /// we should do prerequisite operations only once, we don't want to get responses more than once
        /// </summary>
        public void DoPrerequisiteOperations()
        {
            if (m_haveIJustDonePrerequisiteOperations)
                return;

            m_haveIJustDonePrerequisiteOperations = true;

            // The Flexa types and TTMXccessMezzoV4 wrap the MAC query so it runs only after a
            // login. KegasDsp and TTMXccessMezzo send their MAC query directly.
            switch (DspType)
            {
                case DspType.FlexaKMDanteMonoChannelAmp:
                case DspType.FlexaUC6Amp:
                case DspType.TTMXccessMezzoV4:
                    Entity.ExecuteAsync(new LoginConditionedCommand(new LoginCommand("<username>", "<password>", null), new GetMacAddressCommand()));
                    break;
                case DspType.KegasDsp:
                    Entity.ExecuteAsync(new GetMacAddress());
                    break;
                case DspType.TTMXccessMezzo:
                    Entity.ExecuteAsync(new GetMacAddressCommand());
                    break;
                default:
                    m_haveIJustDonePrerequisiteOperations = false;
                    return;
            }
        }

        public DeviceViewModel(RemoteEntity entity)
        {
            //setup default value to true for performing identifies by default
            m_canIdentify = true;

            Entity = entity;
            // Subscribed before any data is read. Connected and Disconnected are removed before
            // being added, so each handler stays attached only once.
            Entity.OperationInvoked += Entity_OperationInvoked;
            
            UniqueId = entity.UniqueId;
            ModelId = entity.ModelId;
            ModelName = entity.ModelId;
            // Keeps the text after the last underscore, so "a_b_c" becomes "c". An id with no
            // underscore is kept whole.
            CommunicationId = entity.CommunicationId.Split('_').Last();

            BaseInfo = new DeviceInfoViewModel {Parent = this};
            VendorInfo = new DeviceInfoViewModel {Parent = this};
            BoardSerials = new BindableCollection<string>();

            IsConnected = entity.IsConnected;
            // The firmware string is parsed against the model that the audio plugin host's
            // ModelManager returns for this model id, which is resolved through IoC.
            FirmwareVersion = FirmwareVersionHelper.GetFirmwareVersion(Entity.FirmwareVersionString, IoC.Get<IAudioPluginHost>().AudioSystem.ModelManager.GetModel(m_ModelId));
            // A device that is not connected yet gets its query later, from OnConnected.
            if (entity.IsConnected)
                DoPrerequisiteOperations();

            entity.Connected -= OnConnected;
            entity.Connected += OnConnected;

            entity.Disconnected -= OnDisconnected;
            entity.Disconnected += OnDisconnected;
        }

        /// <summary>
        /// Each invoked operation is offered to both handlers, MAC address first and identify
        /// second.
        /// </summary>
        private void Entity_OperationInvoked(object sender, OperationInvokedEventArgs e)
        {
            handleMacAddressOperation(e.Operation);
            handleIdentifyOperation(e.Operation);
        }

        /// <summary>
        /// Both GetChildren implementations yield the same two children, with BaseInfo before
        /// VendorInfo.
        /// </summary>
        IEnumerable<DeviceInfoViewModel> IParent<DeviceInfoViewModel>.GetChildren()
        {
            yield return BaseInfo;
            yield return VendorInfo;
        }

        IEnumerable IParent.GetChildren()
        {
            yield return BaseInfo;
            yield return VendorInfo;
        }

        /// <summary>
        /// When connected, refreshes CommunicationId and ModelId, and either change raises
        /// EntityChanged. When disconnected, only CommunicationId is cleared and ModelId keeps its
        /// last value.
        /// </summary>
        private void UpdateEntityInfo()
        {
            IsConnected = Entity.IsConnected;
            if (IsConnected)
            {
                CommunicationId = Entity.CommunicationId.Split('_').Last();
                ModelId = Entity.ModelId;
            }
            else
                CommunicationId = string.Empty;
        }

        public void UpdateMacAddress(string mac)
        {
            MacAddress = mac;
        }

        private void OnConnected(object sender, RemoteEntityConnectedEventArgs e)
        {
            // The query is sent right away on the event's thread. The property refresh is deferred
            // to the next UI cycle through StartOnNextUiCycleRecursive.
            DoPrerequisiteOperations();
            Task.Factory.StartOnNextUiCycleRecursive(UpdateEntityInfo);
        }

        private void OnDisconnected(object sender, RemoteEntityDisconnectedEventArgs e)
        {
            Task.Factory.StartOnNextUiCycleRecursive(UpdateEntityInfo);
        }

        private void handleMacAddressOperation(Operation operation)
        {
            // Aggregated operations are unpacked recursively. Each leaf that implements
            // IHaveMacAddress sets MacAddress, so the last such leaf wins.
            var aggregatedOperation = operation as AggregatedOperation;
            if (aggregatedOperation != null)
            {
                foreach (var op in aggregatedOperation.Operations)
                    handleMacAddressOperation(op);
                return;
            }

            var operationMacAddress = operation as IHaveMacAddress;
            if (operationMacAddress == null)
                return;

            MacAddress = operationMacAddress.MacAddress;
        }

        private void handleIdentifyOperation(Operation operation)
        {
            // Until Identify has stored a command there is nothing to match, so replies are
            // ignored.
            if (m_identiyCommand == null)
                return;
            
            var aggregatedOperation = operation as AggregatedOperation;
            if (aggregatedOperation != null)
            {
                foreach (var op in aggregatedOperation.Operations)
                    handleIdentifyOperation(op);
                return;
            }
            
            // Any operation whose command shares the stored CommandId sets the result to true. No
            // path in this method sets it to false.
            if(operation.Command != null && 
                    operation.Command.CommandId == m_identiyCommand.CommandId)
                IdentifyResult = true;
        }

        public void Dispose()
        {
            // Only the three handlers are detached here. The entity itself is neither disposed nor
            // released.
            Entity.OperationInvoked -= Entity_OperationInvoked;
            Entity.Connected -= OnConnected;
            Entity.Disconnected -= OnDisconnected;
        }
    }
}
