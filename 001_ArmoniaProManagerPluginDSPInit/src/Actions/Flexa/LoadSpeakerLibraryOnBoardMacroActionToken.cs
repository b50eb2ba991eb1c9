/*
 * Clears the speaker-library directory on the device over SSH, then uploads each preset file from
 * the local custom speaker-library folder by HTTP. The base class runs the delete inside
 * base.OnExecute and reports success through OnSSHCommandSuccess, which only sets a flag.
 * OnExecute reads that flag before any upload starts. A failed upload, after one retry, or any
 * exception ends the action with failure.
 */
using PowersoftSDK.Diagnostics.Logging;
using System;
using System.IO;
using System.Threading;

using ArmoniaProManager.Plugin.DSPInit.Actions.Loto;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.Models.Flexa.Helpers;
using PowersoftSDK.Macroing;
using System.Collections.Specialized;
using ArmoniaProManager.Plugin.DSPInit.Device;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Flexa
{
    public class LoadSpeakerLibraryOnBoardMacroActionToken : SendSSHCommandMacroActionToken
    {
        /// <summary>
        /// Passed to the base constructor as the SSH command, so the device directory is emptied
        /// before any new file is sent.
        /// </summary>
        private const string REMOVE_SPEAKER_LIBRARY_COMMAND = "rm -rf /opt/device/data/sp/*";
        private bool m_sshCommandSuccess;
        /// <summary>
        /// Pause in milliseconds before every upload attempt, including the retry.
        /// </summary>
        private const int UPLOAD_PAUSE_MS = 50;
        public LoadSpeakerLibraryOnBoardMacroActionToken(MacroAction action, Macro macro)
            : base(action, macro, REMOVE_SPEAKER_LIBRARY_COMMAND)
        {
            if (!(action is DeviceMacroAction))
            {
                throw new InvalidOperationException();
            }
        }

        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            base.OnExecute(actionArgs);
            // The flag is set synchronously during the base call just above, and stays false when
            // the delete command did not succeed.
            if (!m_sshCommandSuccess)
            {
                SignalFailure();
                return;
            }
            try
            {
                var device = ((DeviceMacroAction)Action).Device;
                var uri = string.Format("http://{0}/sp/upload/flash",
                    (device.CommunicationId).Split(':')[0]);
                var presetDatas = PresetProvider.LoadPresetDataFromDir(SettingsManager.Istance.CustomSpeakerLibraryPath);
                var parameters = new NameValueCollection();
                // An empty folder yields no iterations and goes straight to SignalSuccess.
                foreach (var preset in presetDatas)
                {
                    var path = Path.Combine(SettingsManager.Istance.CustomSpeakerLibraryPath, preset.Identifier);
                    //upload them < 100000
                    Thread.Sleep(UPLOAD_PAUSE_MS);
                    var result = HttpHelper.HttpUploadFile(uri, path, Path.GetFileName(path), "application/octet-stream", parameters, 100000, null);
                    // Only one retry is made. A second false result falls through to the failure
                    // check below.
                    if (!result)
                    {
                        LogManager.WriteWarning("Upload of {0} failed, retrying", Path.GetFileName(path));
                        Thread.Sleep(UPLOAD_PAUSE_MS);
                        result = HttpHelper.HttpUploadFile(uri, path, Path.GetFileName(path), "application/octet-stream", parameters, 100000, null);
                    }
                    if (!result)
                    {
                        SignalFailure();
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                e.LogAsError();
                SignalFailure();
                return;
            }
            SignalSuccess();
        }

        protected override void OnSSHCommandSuccess()
        {
            m_sshCommandSuccess = true;
        }
    }
}
