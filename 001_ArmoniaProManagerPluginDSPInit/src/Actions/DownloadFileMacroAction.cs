/*
 * A macro step that downloads a file for a device. The action holds the source URI and the
 * destination path, and each token created for a macro does the download. The token writes to a
 * side file, then on completion replaces the destination with it. The macro learns the outcome
 * through SignalSuccess or SignalFailure, raised from the completion handler or from the catch
 * around the start of the download.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions
{
    public class DownloadFileMacroAction : DeviceMacroAction
    {
        public DownloadFileMacroAction(DeviceViewModel device, string uri, string destinationPath)
            : base(device, 0, null, null)
        {
            m_Description = m_Name = "Download firmware";
            Uri = uri;
            DestinationPath = destinationPath;
        }

        public string Uri { get; private set; }

        public string DestinationPath { get; private set; }

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new DownloadFileMacroActionToken(this, macro);
        }
    }

    public class DownloadFileMacroActionToken : MacroActionToken
    {
        private readonly DownloadFileMacroAction m_action;
        private WebClient m_client;

        public DownloadFileMacroActionToken(DownloadFileMacroAction action, Macro macro) : base(action, macro)
        {
            m_action = action;
        }

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            // Downloading to a side file keeps a failed or cancelled transfer from leaving a
            // partial file at the destination; e.g. fw.bin downloads to fw.bin.download.
            var tempPath = m_action.DestinationPath + ".download";
            m_client = new WebClient();
            m_client.DownloadFileCompleted += (s, e) => onDownloadFileCompleted(e, tempPath);
            try
            {
                // This call returns at once, and the result arrives later in
                // onDownloadFileCompleted. Errors thrown while starting, such as a malformed URI,
                // are caught below and fail the step.
                m_client.DownloadFileAsync(new Uri(m_action.Uri), tempPath);
            }
            catch (Exception ex)
            {
                LogManager.WriteError(string.Format("Cannot download {0}: {1}", m_action.Uri, ex.Message));
                disposeClient();
                SignalFailure();
            }
        }

        private void onDownloadFileCompleted(AsyncCompletedEventArgs e, string tempPath)
        {
            disposeClient();
            if (e.Cancelled || e.Error != null)
            {
                if (e.Error != null)
                {
                    LogManager.WriteError(string.Format("Cannot download {0}: {1}", m_action.Uri, e.Error.Message));
                }
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
                SignalFailure();
                return;
            }

            // The old destination is deleted first because File.Move does not overwrite an
            // existing file.
            if (File.Exists(m_action.DestinationPath))
            {
                File.Delete(m_action.DestinationPath);
            }
            File.Move(tempPath, m_action.DestinationPath);
            SignalSuccess();
        }

        private void disposeClient()
        {
            if (m_client != null)
            {
                m_client.Dispose();
                m_client = null;
            }
        }

        protected override void OnAborted()
        {
            if (m_client != null)
            {
                // Cancelling makes the completion handler run with Cancelled set, which deletes
                // the side file and signals failure.
                m_client.CancelAsync();
            }
        }

        protected override void OnPaused()
        {
        }

        protected override void OnReset()
        {
        }
    }
}
