/*
 * Builds a firmware package on the device over SSH. OnExecute decrypts the template into a temp
 * file and queues three SCP uploads to /tmp: the template, the versions file and the model's
 * splash bitmap. Uploads run one at a time, each started by the completion event of the previous
 * one. After the last upload, two shell batches unpack and patch the template, repack it and move
 * it with an updated versions file into the OEM files folder. Every failure reboots the device.
 */
using Caliburn.Micro;
using ArmoniaProManager.Plugin.DSPInit.Actions.Loto;
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.ArmoniaProMan.Security;
using PowersoftSDK.Macroing;
using PowersoftSDK.PrivateSecurity;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using Renci.SshNet.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.TTM
{
    public class LoadTTMSplashMacroActionToken : SendSSHCommandMacroActionToken
    {
        private const String SCP_FW_DISPLAY_SPLASH_PATH = "/tmp";

        /// <summary>
        /// Upload queue of local-to-remote path pairs. The head is the file in flight and is
        /// removed when its upload completes.
        /// </summary>
        private List<KeyValuePair<String,String>> m_filesToUpload;
        private TTMModelData m_settingsData;
        private DeviceViewModel m_device;
        private Boolean m_sshCommandSuccess = false;
        private string m_firmwareVersion;
        private string m_decryptedTemplatePath;

        public LoadTTMSplashMacroActionToken(MacroAction action, Macro macro, TTMModelData settingsData) : base(action, macro, null)
        {
            DeviceMacroAction deviceAction = action as DeviceMacroAction;
            // Only a DeviceMacroAction supplies the device whose type, serial and paths are used,
            // so any other action throws.
            if(deviceAction == null) throw new InvalidOperationException();
            m_device = deviceAction.Device;
            m_settingsData = settingsData;
            // The version is "1.0." followed by the Unix seconds of LastModified, so 1700000000
            // seconds gives "1.0.1700000000". It names the package and goes into the manifest and
            // the versions file.
            m_firmwareVersion = "1.0." + new DateTimeOffset(settingsData.LastModified).ToUnixTimeSeconds();
            m_filesToUpload = new List<KeyValuePair<String,String>>();
        }
        private void detachHandlers()
        {
            m_connection.ScpErrorOccurred -= m_connection_ScpErrorOccurred;
            m_connection.ScpUploadCompleted -= m_connection_ScpUploadCompleted;
        }
        protected override void OnExecute(MacroActionArgs actionArgs)
        {
            base.OnExecute(actionArgs);
            // Removing before adding keeps a single subscription if the token runs more than once
            // on the same connection.
            m_connection.ScpErrorOccurred -= m_connection_ScpErrorOccurred;
            m_connection.ScpErrorOccurred += m_connection_ScpErrorOccurred;
            m_connection.ScpUploadCompleted -=m_connection_ScpUploadCompleted;
            m_connection.ScpUploadCompleted += m_connection_ScpUploadCompleted;
            String encryptedTemplatePath = Path.Combine(SettingsManager.Istance.GetFirmwareDisplayPath(m_device.DspType), "TEMPLATE.pkg.crypt");
            m_decryptedTemplatePath = PowersoftSDK.IO.Path.GetUniqueTempFileName();
            // If decryption fails, no upload has started, so the method cleans up and fails at
            // once.
            if (!Cypher.Decrypt(encryptedTemplatePath, m_decryptedTemplatePath))
            {
                File.Delete(m_decryptedTemplatePath);
                detachHandlers();
                SignalFailure();
                return;
            }
            m_filesToUpload.Add(new KeyValuePair<String,String>(m_decryptedTemplatePath, "/tmp/TEMPLATE.pkg"));
            m_filesToUpload.Add(new KeyValuePair<String, String>(Path.Combine(SettingsManager.Istance.GetFirmwareDisplayPath(m_device.DspType), "ttm_versions.json"), "/tmp/ttm_versions.json"));
            m_filesToUpload.Add(new KeyValuePair<String, String>(Path.Combine(SettingsManager.Istance.GetFirmwareDisplaySplashScreenPath(m_settingsData.UniqueId, m_settingsData.DSPType), "splash.bmp"), "/tmp/splash.bmp"));
            uploadNextFile();
        }
        /// <summary>
        /// Starts only the head of the queue. It returns false once the queue is empty, which tells
        /// the completion handler that the uploads are finished.
        /// </summary>
        private Boolean uploadNextFile()
        {
            if (!m_filesToUpload.Any()) return false;
            m_connection.SendFileAsync(m_filesToUpload[0].Key, m_filesToUpload[0].Value);
            return true;
        }

        protected override void OnSSHCommandSuccess()
        {
            m_sshCommandSuccess = true;
        }
        private void m_connection_ScpErrorOccurred(SecureConnection obj, ExceptionEventArgs e)
        {
            SignalFailure();
            detachHandlers();
            File.Delete(m_decryptedTemplatePath);
        }

        /// <summary>
        /// Escapes a value for a sed replacement inside a single-quoted shell string. Backslashes
        /// are escaped first so later escapes are not doubled, then the slash delimiter, the
        /// ampersand, and the quote as '\''. For example, A/B &amp; C's becomes A\/B \&amp; C'\''s.
        /// </summary>
        private static String escapeSedValue(Object value)
        {
            return (Convert.ToString(value) ?? String.Empty).Replace("\\", "\\\\").Replace("/", "\\/").Replace("&", "\\&").Replace("'", "'\\''");
        }

        private void m_connection_ScpUploadCompleted(SecureConnection obj, ScpUploadCompletedEventArgs e)
        {
            // Removes the pair that matches the finished upload and starts the next one. The build
            // below runs only after the last upload.
            m_filesToUpload.RemoveAll(f => f.Key == e.SourceFilePath && f.Value == e.DestinationFilePath);
            if (uploadNextFile()) return;
            detachHandlers();
            File.Delete(m_decryptedTemplatePath);
            String firmwareUpdateFile = "OEM_" + m_firmwareVersion + ".pkg";
            
            // Reads the manufacturer code as hex, writes it in decimal, left-pads it with zeros
            // and cuts it to six characters. "1A" gives "000026", and "FFFFFF" gives 16777215 and
            // then "167772". A non-hex code, or one above Int32, throws.
            String systemPassword = Int32.Parse(IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.ManufacturerCode, System.Globalization.NumberStyles.HexNumber).ToString().PadLeft(6, '0').Substring(0, 6);
            List<List<String>> commandsToSend = new List<List<string>>();
            // The first batch unpacks the template into /tmp/new_ttm_fw, adds the splash, sets the
            // version and HMI settings with sed, and packs everything into /tmp/OEM_<version>.pkg.
            commandsToSend.Add(new List<String>()
            {
                $"cd /tmp",
                $"mkdir new_ttm_fw",
                $"tar -C new_ttm_fw -zxf TEMPLATE.pkg 2>/dev/null",
                $"mv splash.bmp new_ttm_fw/splash.bmp",
                $"cd new_ttm_fw",
                $"sed -i -e 's/\"version\": \".*\"/\"version\": \"{m_firmwareVersion}\"/g' manifest.json",
                $"sed -i -e 's/systemPassword=.*/systemPassword={systemPassword}/g' powersoft-hmi-configuration.ini",
                $"sed -i -e 's/theme=.*/theme={m_settingsData.SelectedColorPalette.ToString().ToLowerInvariant()}/g' powersoft-hmi-configuration.ini",
                $"sed -i -e 's/manufacturer=.*/manufacturer={IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.ManufacturerCode.ToLower()}/g' powersoft-hmi-configuration.ini",
                $"sed -i -e 's/manufacturerName=.*/manufacturerName={escapeSedValue(IoC.Get<IOemLoginManager>().CurrentWorkspace.CompanyUserRole.BusinessCompany.CompanyName)}/g' powersoft-hmi-configuration.ini",
                $"sed -i -e 's/oemModel=.*/oemModel={escapeSedValue(m_settingsData.UniqueId)}/g' powersoft-hmi-configuration.ini",
                $"sed -i -e 's/oemModelName=.*/oemModelName={escapeSedValue(m_settingsData.Name)}/g' powersoft-hmi-configuration.ini",
                $"sed -i -e 's/oemSerial=.*/oemSerial={escapeSedValue(m_device.Serial)}/g' powersoft-hmi-configuration.ini",
                $"tar -czvf ../{firmwareUpdateFile} *  2>/dev/null"
            }) ;
            // The second batch writes the version and the package's byte count from wc -c into
            // ttm_versions.json, then moves both files to the OEM files folder.
            commandsToSend.Add(new List<String>()
            {
                "cd /tmp",
                $"sed -i -e 's/\"updateVer\" : \".*\"/\"updateVer\" : \"{m_firmwareVersion}\"/g' ttm_versions.json",
                $"filesize=$(wc -c < {firmwareUpdateFile})",
                $"sed -i -e \"s/\\\"updateSize\\\" : [0-9]\\+/\\\"updateSize\\\" : \"\"$filesize\"\"/g\" ttm_versions.json",
                $"mv {firmwareUpdateFile} ttm_versions.json /opt/device/data/oemfiles/ "
            });
            foreach (List<String> commandLine in commandsToSend)
            {
                // Each batch is joined with "; ", so the shell runs every command even after an
                // earlier one fails. Only a false result from SendCommand stops the sequence.
                String command = String.Join("; ", commandLine);
                if(!m_connection.SendCommand(command))
                {
                    SignalFailure();
                    return;
                }
            }
            SignalSuccess();
        }
        /// <summary>
        /// Asks the device to reboot before the base failure is signalled, on every failure path.
        /// </summary>
        protected override void SignalFailure()
        {
            m_connection.SendCommand("/sbin/shutdown -r now");
            base.SignalFailure();
        }
    }
}
