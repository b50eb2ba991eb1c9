/*
 * Macro action that writes the OEM manufacturer record on the device by running one write tool
 * over SSH. The full command line, with manufacturer, model id, backup base name, USB protocol
 * flag and manufacturer name, is built once in the constructor.
 */
using ArmoniaProManager.Plugin.DSPInit.Actions.Loto;
using ArmoniaProManager.Plugin.DSPInit.Device;
using Caliburn.Micro;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Macroing;
using System;
using System.Text.RegularExpressions;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.TTM
{
    public class SetTTMOEMManufacturerMacroAction : DeviceMacroAction
    {
        private readonly String COMMAND = "/opt/device/bin/x8-write_oem_manufacter --filename=/opt/device/data/oemfiles/oem_manufacter {0}";
        private readonly String OEM_MANUFACTER = "-k oem_manufacter -v {0}";
        private readonly String OEM_MANUFACTER_NAME = "-k oem_manufacter_name -v {0}";
        private readonly String OEM_MODEL = "-k oem_model -v {0}";
        private readonly String OEM_BACKUP_BASENAME = "-k oem_backup_basename -v {0}";
        private readonly String OEM_DISABLE_USBPROTOCOL = "-k oem_disable_usbprotocol -v {0}";
        private string m_commandToSend;
        public SetTTMOEMManufacturerMacroAction(DeviceViewModel device, String manufacturer, TTMModelData ttmData) : base( device, 0)
        {
            m_Description = m_Name = "Set OEM Manufacturer";
            // The manufacturer name argument is always the fixed literal and the USB protocol flag
            // is always "no". Only the manufacturer, model id and backup name vary.
            m_commandToSend = string.Format(COMMAND,
              string.Format( "{0} {1} {2} {3} {4}",
              string.Format(OEM_MANUFACTER, quoteArgument(manufacturer)),
              string.Format(OEM_MODEL, quoteArgument(ttmData.UniqueId)),
              string.Format(OEM_BACKUP_BASENAME, getBackupName(ttmData.Name)),
              string.Format(OEM_DISABLE_USBPROTOCOL, "no"),
              string.Format(OEM_MANUFACTER_NAME, "__powersoft")));
        }

        /// <summary>
        /// Single-quotes a value for the shell and writes each inner quote as '\'', so a'b becomes
        /// 'a'\''b'.
        /// </summary>
        private static String quoteArgument(Object value)
        {
            return "'" + (Convert.ToString(value) ?? String.Empty).Replace("'", "'\\''") + "'";
        }

        private String getBackupName(String ttmName)
        {
            // Replaces every character other than an ASCII letter, digit or underscore with _, so
            // "Amp 2-A" becomes "Amp_2_A". The result is not quoted.
            return Regex.Replace(ttmName, @"((?![a-zA-Z0-9_]).)", "_");
        }

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new SendSSHCommandMacroActionToken(this, macro, m_commandToSend);
        }
    }
}
