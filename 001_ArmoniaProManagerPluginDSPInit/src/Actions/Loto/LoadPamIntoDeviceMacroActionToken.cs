/*
 * Builds a snapshot of the device's current Flexa model state and uploads it to the device as its
 * default.csv. The base class runs the remount command, and its success callback sets a flag that
 * OnExecute checks before writing the snapshot to a temp file. OnExecute then starts an SCP
 * upload. The completion and error handlers delete that file, signal the result and detach
 * themselves.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Audio.Models.Flexa.Helpers;
using PowersoftSDK.ArmoniaProMan.Security;
using PowersoftSDK.Macroing;
using Renci.SshNet.Common;
using System;
using System.IO;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class LoadPamIntoDeviceMacroActionToken : SendSSHCommandMacroActionToken
    {
        /// <summary>
        /// This is the same remount text as the base default. It remounts the static directory
        /// read-write before the upload.
        /// </summary>
        private const string MOUNT_WRITE_PAM_PATH = "mount -o rw,remount /opt/device/static/";
        private const string SNAPSHOT_NAME = "Default";
        private const string SCP_PAM_IN_PATH = "/opt/device/static/default.csv";

        private DeviceViewModel m_device;

        private IAudioPluginHost m_host;
        private bool m_sshCommandSuccess;
        private string m_snapshotPath;

        public LoadPamIntoDeviceMacroActionToken(MacroAction action, Macro macro)
            : base(action, macro, MOUNT_WRITE_PAM_PATH)
        {
            var dma = action as DeviceMacroAction;
            if (dma == null)
            {
                throw new InvalidOperationException();
            }
            m_device = dma.Device;
        }

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            base.OnExecute(actionArgs);

            // Only a Flexa entity can produce the snapshot, so any other RawIEntity type fails the
            // action.
            var flexa = m_device.RawIEntity as PowersoftSDK.Audio.Models.Flexa.Flexa;
            if (!m_sshCommandSuccess || flexa == null)
            {
                SignalFailure();
                return;
            }
            // The name is set on the live entity before the snapshot is taken, so the snapshot
            // carries it.
            flexa.Name = "LOTO";
            m_connection.ScpErrorOccurred -= m_connection_ScpErrorOccurred;
            m_connection.ScpErrorOccurred += m_connection_ScpErrorOccurred;

            m_connection.ScpUploadCompleted -= m_connection_ScpUploadCompleted;
            m_connection.ScpUploadCompleted += m_connection_ScpUploadCompleted;

            // Kept in a field so the SCP handlers can delete the temp file when the upload ends.
            var path = m_snapshotPath = Path.GetTempFileName();
            //generate snapshot and send it
            if (!SnapshotHelper.CreateSnapshot(flexa, path, SNAPSHOT_NAME, false))
            {
                // The handlers were attached above, so they are removed here before failing.
                detachHandlers();
                File.Delete(path);
                SignalFailure();
                return;
            }
            m_connection.SendFileAsync(path, SCP_PAM_IN_PATH);
        }

        private void detachHandlers()
        {
            m_connection.ScpErrorOccurred -= m_connection_ScpErrorOccurred;
            m_connection.ScpUploadCompleted -= m_connection_ScpUploadCompleted;
        }

        private void m_connection_ScpUploadCompleted(SecureConnection obj, ScpUploadCompletedEventArgs e)
        {
            File.Delete(m_snapshotPath);
            SignalSuccess();
            detachHandlers();
        }

        private void m_connection_ScpErrorOccurred(SecureConnection obj, ExceptionEventArgs e)
        {
            File.Delete(m_snapshotPath);
            SignalFailure();
            detachHandlers();
        }

        protected override void OnSSHCommandSuccess()
        {
            m_sshCommandSuccess = true;
        }
    }
}
