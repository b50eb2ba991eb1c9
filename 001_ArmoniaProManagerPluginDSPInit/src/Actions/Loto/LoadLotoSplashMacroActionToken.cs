/*
 * Copies the model's splash image from the local splash folder to a fixed path on the device. The
 * base class first runs its default remount command, and its success callback only sets a flag
 * that OnExecute checks after base.OnExecute returns. The upload then starts asynchronously.
 * Whichever SCP handler fires first signals the outcome and detaches both handlers.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.ArmoniaProMan.Security;
using PowersoftSDK.Macroing;
using Renci.SshNet.Common;
using System;
using System.IO;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class LoadLotoSplashMacroActionToken : SendSSHCommandMacroActionToken
    {
        /// <summary>
        /// Every model's splash overwrites this same file on the device.
        /// </summary>
        private const string SCP_FW_DISPLAY_SPLASH_PATH = "/opt/device/static/default_firmware_display_splash.ppm";
        private readonly LotoModelData m_settingsData;
        private readonly DeviceViewModel m_device;

        private bool m_sshCommandSuccess;

        public LoadLotoSplashMacroActionToken(MacroAction action, Macro macro, LotoModelData settingsData)
            : base(action, macro)
        {
            var dma = action as DeviceMacroAction;
            if (dma == null)
            {
                throw new InvalidOperationException();
            }
            m_device = dma.Device;
            m_settingsData = settingsData;
        }

        #region EventHandlers

        private void m_connection_ScpErrorOccurred(SecureConnection obj, ExceptionEventArgs e)
        {
            SignalFailure();
            detachHandlers();
        }

        private void m_connection_ScpUploadCompleted(SecureConnection obj, ScpUploadCompletedEventArgs e)
        {
            SignalSuccess();
            detachHandlers();
        }

        #endregion EventHandlers

        private void detachHandlers()
        {
            m_connection.ScpErrorOccurred -= m_connection_ScpErrorOccurred;
            m_connection.ScpUploadCompleted -= m_connection_ScpUploadCompleted;
        }

        #region Methods

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            base.OnExecute(actionArgs);
            // The flag is set synchronously during base.OnExecute. When the command failed, the
            // base has already signaled failure.
            if (!m_sshCommandSuccess)
            {
                SignalFailure();
                return;
            }
            // Removing first keeps each handler attached at most once on this connection.
            m_connection.ScpErrorOccurred -= m_connection_ScpErrorOccurred;
            m_connection.ScpErrorOccurred += m_connection_ScpErrorOccurred;

            m_connection.ScpUploadCompleted -= m_connection_ScpUploadCompleted;
            m_connection.ScpUploadCompleted += m_connection_ScpUploadCompleted;

            // The file name is the splash name plus .ppm. For example, a splash named Boot gives
            // Boot.ppm inside the folder for this model's UniqueId and DspType.
            var path = Path.Combine(SettingsManager.Istance.GetFirmwareDisplaySplashScreenPath(m_settingsData.UniqueId, m_device.DspType),
                                   string.Format("{0}.{1}", m_settingsData.FirmwareDisplaySplashScreen, "ppm"));

            //send file
            m_connection.SendFileAsync(path, SCP_FW_DISPLAY_SPLASH_PATH);
        }

        protected override void OnSSHCommandSuccess()
        {
            m_sshCommandSuccess = true;
        }

        #endregion Methods
    }
}
