/*
 * Holds the state of the current session as change-notifying properties: the active settings, the
 * selected device, the device serial number and a boolean model flag. Each setter returns early
 * when the value is unchanged, so bindings are notified only on real changes.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using Caliburn.Micro;

namespace ArmoniaProManager.Plugin.DSPInit.Context
{
    public class DSPInitActiveSession : PropertyChangedBase
    {
        private DSPInitSettings m_currentSettings;
        public DSPInitSettings CurrentSettings
        {
            get { return m_currentSettings; }
            set
            {
                // Assigning the same settings again is ignored, which avoids extra change events
                // and the UI refresh work that follows them.
                if (m_currentSettings == value)
                {
                    return;
                }

                m_currentSettings = value;
                NotifyOfPropertyChange(() => CurrentSettings);
            }
        }
        private bool m_powersoftModel;
        public bool PowersoftModel
        {
            get { return m_powersoftModel; }
            set
            {
                if (m_powersoftModel == value)
                {
                    return;
                }

                m_powersoftModel = value;
                NotifyOfPropertyChange(() => PowersoftModel);
            }
        }
        private string m_deviceSerialNumber;
        public string DeviceSerialNumber
        {
            get { return m_deviceSerialNumber; }
            set
            {
                // Strings compare by value here, so assigning an equal serial number raises no
                // notification.
                if (m_deviceSerialNumber == value)
                {
                    return;
                }

                m_deviceSerialNumber = value;
                NotifyOfPropertyChange(() => DeviceSerialNumber);
            }
        }

        private DeviceViewModel m_selectedDevice;
        public DeviceViewModel SelectedDevice
        {
            get { return m_selectedDevice; }
            set
            {
                if (m_selectedDevice == value)
                {
                    return;
                }

                m_selectedDevice = value;
                NotifyOfPropertyChange(() => SelectedDevice);
            }
        }

        /// <summary>
        /// The constructor starts a session with empty settings, so CurrentSettings is never null
        /// before a package is loaded.
        /// </summary>
        public DSPInitActiveSession()
        {
            CurrentSettings = new DSPInitSettings();
        }
    }
}
