/*
 * Uploads the ASPK files chosen in a model's bank slots to the device over SCP, one at a time.
 * After the base class has run its default remount command, OnExecute attaches the SCP handlers
 * and sends the first file. Each completion event then sends the next file until the countdown
 * reaches zero. For a PAM slot, its .pam.fw file can go to default.csv before its decrypted ASPK.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Security;
using PowersoftSDK.Macroing;
using PowersoftSDK.PrivateSecurity;
using Renci.SshNet.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class LoadASPKsIntoDeviceMacroActionToken : SendSSHCommandMacroActionToken
    {
        private const string SCP_PAM_IN_PATH = "/opt/device/static/default.csv";

        private readonly DeviceViewModel m_device;

        /// <summary>
        /// Holds the slots with a non-blank FileName, flattened in bank order and then slot order.
        /// A slot's list position is also the number in its device file name.
        /// </summary>
        private readonly List<LotoSlotBase> m_howManyASPKHaveToSend;
        /// <summary>
        /// Drops after each decrypted file is sent. Count minus this value is the index of the slot
        /// to send next.
        /// </summary>
        private int m_howManyASPsRemaining;

        private readonly LotoModelData m_settingsData;
        private const string SCP_ASPK_IN_PATH = "/opt/device/static/aspk/{0}.aspk";

        /// <summary>
        /// Set after the first PAM snapshot upload and never cleared, so only the first PamLotoSlot
        /// in the list has its .pam.fw sent.
        /// </summary>
        private bool m_snapshotJustSent;

        private bool m_sshCommandSuccess;
        private string m_lastFileSentPath;

        public LoadASPKsIntoDeviceMacroActionToken(MacroAction action, Macro macro, LotoModelData settingsData)
            : base(action, macro)
        {
            var dma = action as DeviceMacroAction;
            if (dma == null)
            {
                throw new InvalidOperationException();
            }
            m_device = dma.Device;
            m_settingsData = settingsData;

            m_howManyASPKHaveToSend = m_settingsData.LotoBanks.SelectMany(lb => lb.LotoSlots).Where(ls => !string.IsNullOrWhiteSpace(ls.FileName)).ToList();
            m_howManyASPsRemaining = m_howManyASPKHaveToSend.Count;
        }

        /// <summary>
        /// Errors from the delete are swallowed, so cleanup cannot change the reported outcome.
        /// </summary>
        private void deleteLastDecryptedFile()
        {
            if (string.IsNullOrWhiteSpace(m_lastFileSentPath))
            {
                return;
            }
            try
            {
                File.Delete(m_lastFileSentPath);
            }
            catch
            {
            }
        }

        #region EventHandlers

        private void m_connection_ScpUploadCompleted(SecureConnection obj, ScpUploadCompletedEventArgs e)
        {
            deleteLastDecryptedFile();
            // A PAM snapshot upload leaves the count unchanged, so its completion comes back here
            // and sends the decrypted file for the same slot.
            if (m_howManyASPsRemaining > 0)
            {
                sendNextFile();
                return;
            }

            SignalSuccess();
            detachHandlers();
        }

        private void m_connection_ScpErrorOccurred(SecureConnection obj, ExceptionEventArgs e)
        {
            deleteLastDecryptedFile();
            SignalFailure();
            detachHandlers();
        }

        #endregion EventHandlers

        private void detachHandlers()
        {
            m_connection.ScpErrorOccurred -= m_connection_ScpErrorOccurred;
            m_connection.ScpUploadCompleted -= m_connection_ScpUploadCompleted;
        }

        /// <summary>
        /// Local layout is the PAM folder for the model's UniqueId and the device's DspType, then a
        /// subfolder named after the library revision, then the file name.
        /// </summary>
        private string getFilePath(string fileName)
        {
            return Path.Combine(PowersoftSDK.ArmoniaProMan.Common.Settings.SettingsManager.Istance.GetPamPath(false, m_settingsData.UniqueId, m_device.DspType), m_settingsData.ASPKLibraryRevision.ToString(), fileName);
        }

        private void sendNextFile()
        {
            // With 3 slots, a remaining count of 3 picks index 0, then 2 picks index 1, then 1
            // picks index 2.
            var ls = m_howManyASPKHaveToSend[m_howManyASPKHaveToSend.Count - m_howManyASPsRemaining];

            //first send plain snapshot
            //aspk fw verison
            var path = getFilePath(ls.FileName) + ".fw";
            // The .fw file must exist even for a PAM slot whose snapshot is sent first.
            if (!File.Exists(path))
            {
                SignalFailure();
                return;
            }
            if (ls is PamLotoSlot && !m_snapshotJustSent)
            {
                path = getFilePath(ls.FileName) + ".pam.fw";
                if (!File.Exists(path))
                {
                    SignalFailure();
                    return;
                }
                m_connection.SendFileAsync(path, SCP_PAM_IN_PATH);
                m_snapshotJustSent = true;
                return;
            }

            // The decrypted copy goes to a fresh temp file. Its path is remembered so the next
            // upload event can delete it.
            m_lastFileSentPath = Path.GetTempFileName();
            //decrypt aspk file
            Cypher.Decrypt(path, m_lastFileSentPath);

            // The device file is named by slot index, so the first slot lands at aspk/0.aspk.
            m_connection.SendFileAsync(m_lastFileSentPath, string.Format(SCP_ASPK_IN_PATH, m_howManyASPKHaveToSend.Count - m_howManyASPsRemaining));
            m_howManyASPsRemaining--;
        }

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            base.OnExecute(actionArgs);
            if (!m_sshCommandSuccess)
            {
                SignalFailure();
                return;
            }
            // With no slots to send, the step succeeds without attaching any SCP handler.
            if (m_howManyASPKHaveToSend.Count == 0)
            {
                SignalSuccess();
                return;
            }

            // Removing before adding keeps at most one subscription per handler on this
            // connection.
            m_connection.ScpErrorOccurred -= m_connection_ScpErrorOccurred;
            m_connection.ScpErrorOccurred += m_connection_ScpErrorOccurred;

            m_connection.ScpUploadCompleted -= m_connection_ScpUploadCompleted;
            m_connection.ScpUploadCompleted += m_connection_ScpUploadCompleted;

            sendNextFile();
        }

        protected override void OnSSHCommandSuccess()
        {
            m_sshCommandSuccess = true;
        }
    }
}
