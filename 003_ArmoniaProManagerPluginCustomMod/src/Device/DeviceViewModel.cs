using Caliburn.Micro;
using System.Collections;
using System.Collections.Generic;
using PowersoftSDK.Network;
using PowersoftSDK.MVVM.Windows;
using PowersoftSDK.Audio.Common.Adau.Commands;
using PowersoftSDK.Network.EventArguments;
namespace ArmoniaProManager.Plugin.CustomModelBuilder.Device
{
    public class DeviceViewModel : LocalizableChild, IParent<DeviceInfoViewModel>
    {
        public PowersoftSDK.Entities.DspType DspType { get { return m_dspType; } set { m_dspType = value; NotifyOfPropertyChange(() => DspType); } }

        #region Public Properties

        /// <summary>
        /// Retrieves the base device info
        /// </summary>
        public DeviceInfoViewModel BaseInfo { get; private set; }

        /// <summary>
        /// Retrieves the vendor device info
        /// </summary>
        public DeviceInfoViewModel VendorInfo { get; private set;}

        /// <summary>
        /// Gets/sets the indentify button label
        /// </summary>
        public string IdentifyLabel { get; set; }

        /// <summary>
        /// Gets the MAC address of the current device (the device unique ID)
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// Gets/sets the main serial of the device
        /// </summary>
        public string Serial { get { return m_Serial; } set { m_Serial = value; NotifyOfPropertyChange(() => Serial); } }

        /// <summary>
        /// Retrieves the list of the boards serials found on this device
        /// </summary>
        public BindableCollection<string> BoardSerials { get; private set; }

        /// <summary>
        /// Gets/sets if the current device supports the identify serial
        /// </summary>
        public bool IdentifyResult { get { return m_canIdentify; } set { m_canIdentify = value; NotifyOfPropertyChange(() => IdentifyResult); } }
        #endregion

        #region Constructors
        /// <summary>
        /// The default constructor ,it will create a device generating the view using the passed entity
        /// </summary>
        /// <param name="entity"></param>
        public DeviceViewModel(RemoteEntity entity)
        {
            m_canIdentify = true;
            Entity = entity;
            UniqueId = entity.UniqueId;
            ModelId = entity.ModelId;
            CommunicationId = entity.CommunicationId;
            BaseInfo = new DeviceInfoViewModel { Parent = this };
            VendorInfo = new DeviceInfoViewModel { Parent = this };
            BoardSerials = new BindableCollection<string>();
            IsConnected = entity.IsConnected;

            #region Event Handler
            entity.Connected += OnConnected;
            entity.Disconnected += OnDisconnected;
            #endregion
        }
        #endregion

        #region Private Methods
        private void OnConnected(object sender, RemoteEntityConnectedEventArgs e)
        {
            IsConnected = true;
            CommunicationId = e.Entity.CommunicationId;
            ModelId = e.Entity.ModelId;
        }

        private void OnDisconnected(object sender, RemoteEntityDisconnectedEventArgs e)
        {
            IsConnected = false;
            CommunicationId = string.Empty;
        }
        #endregion

        #region IParent interface implementation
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
        #endregion

        #region Public Methods
        /// <summary>
        /// Child IdentifyCommand call back implementation, this will turn on the selected device identify blinking speed
        /// </summary>
        public void Identify()
        {
            Entity.Execute(new SetCmdLedBlinkCommand(0, false));

            this.IdentifyResult = false;

            System.EventHandler<OperationInvokedEventArgs> onInvoked = null;
            onInvoked = (s, e) =>
            {
                if (e.Operation.Command is SetCmdLedBlinkCommand)
                {
                    //Confirm that board attached at the device supports Identify Command
                    this.IdentifyResult = true;
                    Entity.OperationInvoked -= onInvoked;
                }
            };
            Entity.OperationInvoked += onInvoked;
        }
        #endregion

        #region Events
        public event EntityChangedEventHandler EntityChanged;
        #endregion

        #region ModelId
        private string m_ModelId;
        public string ModelId
        {
            get { return m_ModelId; }
            private set
            {
                if (!Equals(m_ModelId, value))
                {
                    m_ModelId = value;
                    NotifyOfPropertyChange(() => ModelId);

                    if (EntityChanged != null)
                        EntityChanged(this, new EntityChangedEventArgs(Entity));
                }
            }
        }
        #endregion

        #region CommunicationId
        private string m_CommunicationId;
        public string CommunicationId 
        { 
            get 
            { 
                return m_CommunicationId; 
            } 
            set 
            { 
                if (!Equals(m_CommunicationId, value))
                {
                    m_CommunicationId = value;
                    NotifyOfPropertyChange(() => CommunicationId);

                    if (EntityChanged != null)
                        EntityChanged(this, new EntityChangedEventArgs(Entity));
                }
            } 
        }
        #endregion

        #region UniqueId
        public string UniqueId { get; private set; }
        #endregion

        #region IsConnected Property
        private bool m_IsConnected;
        public bool IsConnected
        {
            get { return m_IsConnected; }
            private set { if (!Equals(m_IsConnected, value)) { m_IsConnected = value; NotifyOfPropertyChange(() => IsConnected); } }
        }
        #endregion

        #region IsSelected Property
        private bool m_IsSelected;
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set { if (m_IsSelected != value) { m_IsSelected = value; NotifyOfPropertyChange(() => IsSelected); } }
        }
        #endregion
        private PowersoftSDK.Entities.DspType m_dspType;
        private bool m_canIdentify;
        private string m_Serial;
        /// <summary>
        /// Gets the Entity associated to this View Model
        /// </summary>
        public RemoteEntity Entity { get; private set; }

        /// <summary>
        /// Represents the device changed handler, we use this to determine only the communication id and the model id changes
        /// </summary>
        public class EntityChangedEventArgs : System.EventArgs
        {
            public readonly RemoteEntity Entity;

            public EntityChangedEventArgs(RemoteEntity entity)
            {
                this.Entity = entity;
            }
        }

        /// <summary>
        /// Represents the delegate of the entity change event
        /// </summary>
        /// <param name="o">The entity view model instance that initiated this event</param>
        /// <param name="e">The event argument that holds the changed entity</param>
        public delegate void EntityChangedEventHandler(object o, EntityChangedEventArgs e);
    }
}
