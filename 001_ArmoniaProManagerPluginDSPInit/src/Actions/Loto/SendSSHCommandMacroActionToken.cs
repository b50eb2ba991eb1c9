/*
 * Base token for steps that run one shell command on the device over SSH. OnExecute takes the host
 * part of CommunicationId, gets a secure connection and sends the command. The outcome goes to
 * OnSSHCommandFailed or OnSSHCommandSuccess, which by default signal failure or success.
 * Subclasses override the success callback to set a flag, then continue after base.OnExecute and
 * reuse m_connection for uploads.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Security;
using PowersoftSDK.Macroing;
using System;
using System.Net;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class SendSSHCommandMacroActionToken : MacroActionToken
    {
        private const string MOUNT_WRITE_PAM_PATH = "mount -o rw,remount /opt/device/static/";

        private readonly string m_command;
        /// <summary>
        /// Assigned on each OnExecute and kept for subclasses, which use it for SCP uploads after
        /// the command.
        /// </summary>
        protected SecureConnection m_connection;
        private readonly DeviceViewModel m_device;

        public SendSSHCommandMacroActionToken(MacroAction action, Macro macro)
            : this(action, macro, MOUNT_WRITE_PAM_PATH)
        { }

        public SendSSHCommandMacroActionToken(MacroAction action, Macro macro, string command)
            : base(action, macro)
        {
            var dma = action as DeviceMacroAction;
            if (dma == null)
            {
                throw new InvalidOperationException();
            }
            m_device = dma.Device;
            m_command = command;
        }

        /// <summary>
        /// An abort is reported as a failure.
        /// </summary>
        protected override void OnAborted()
        {
            SignalFailure();
        }

        protected virtual void OnCommandSent()
        { }

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            var address = IPAddress.None;
            try
            {
                address = IPAddress.Parse(m_device.CommunicationId.Split(':')[0]);//assuming address is valid
            }
            catch (Exception)
            {
                OnSSHCommandFailed();
                return;
            }
            m_connection = PowersoftSDK.ArmoniaProMan.Security.SecureConnectionFactory.GetSecureConnection(PowersoftSDK.FirmwareUpdateType.Flexa, address.ToString());
            string message = null;
            string sshAccessReason;
            // A blank command skips the send and is treated as success.
            if (!string.IsNullOrWhiteSpace(m_command) && !m_connection.SendCommand(m_command, out message, out sshAccessReason))
            {
                PowersoftSDK.Diagnostics.Logging.LogManager.Write(PowersoftSDK.Diagnostics.Logging.LogMessageType.Error,
                    string.Format("Error during send command {0}, result is {1}", m_command, message));
                // The access reason is logged separately, and only when the connection returned
                // one.
                if (!string.IsNullOrWhiteSpace(sshAccessReason))
                {
                    PowersoftSDK.Diagnostics.Logging.LogManager.Write(PowersoftSDK.Diagnostics.Logging.LogMessageType.Error,
                        sshAccessReason);
                }
                OnSSHCommandFailed();
            }
            else
            {
                // Output is logged only when the command produced some.
                if (!string.IsNullOrWhiteSpace(m_command) && !string.IsNullOrWhiteSpace(message))
                {
                    PowersoftSDK.Diagnostics.Logging.LogManager.Write(PowersoftSDK.Diagnostics.Logging.LogMessageType.Information,
                        string.Format("Successfully sent command {0}, result is {1}", m_command, message));
                }
                OnSSHCommandSuccess();
            }
        }

        protected override void OnPaused()
        { }

        protected override void OnReset()
        { }

        protected virtual void OnSSHCommandFailed()
        {
            SignalFailure();
        }

        protected virtual void OnSSHCommandSuccess()
        {
            SignalSuccess();
        }
    }
}
