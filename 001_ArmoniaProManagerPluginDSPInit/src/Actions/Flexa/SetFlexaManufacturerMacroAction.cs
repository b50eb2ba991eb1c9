/*
 * Builds a shell command line once, in the constructor, and hands that same string to an
 * SSH-sending token on every run. The command runs an OEM manufacturer writer with five key/value
 * pairs. The manufacturer and the model's UniqueId are single-quoted. The backup basename is
 * reduced to letters, digits and underscores. The USB-protocol flag and the manufacturer name are
 * fixed values.
 */
using ArmoniaProManager.Plugin.DSPInit.Actions.Loto;
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network.Extensions;
using System;
using System.Text.RegularExpressions;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Flexa
{
    public class SetFlexaManufacturerMacroAction : DeviceMacroAction
    {
        private const string COMMAND = @"/opt/device/bin/x8-write_oem_manufacter --filename=/opt/device/data/oemfiles/oem_manufacter {0}";
        private const string OEM_MANUFACTER = @"-k oem_manufacter -v {0}";
        private const string OEM_MANUFACTER_NAME = @"-k oem_manufacter_name -v {0}";
        private const string OEM_MODEL = @"-k oem_model -v {0}";
        private const string OEM_BACKUP_BASENAME = @"-k oem_backup_basename -v {0}";
        private const string OEM_DISABLE_USBPROTOCOL = @"-k oem_disable_usbprotocol -v {0}";
        private readonly string m_commandToSend;

        public SetFlexaManufacturerMacroAction(DeviceViewModel device, string manufacturer, ModelData flexaData) : base(device)
        {
            m_Description = m_Name = "Set OEM Manufacturer";
            // Pairs are emitted in this order, not in constant order; for manufacturer "Acme",
            // UniqueId "X1" and name "My Box" the argument part is: -k oem_manufacter -v 'Acme' -k
            // oem_model -v 'X1' -k oem_backup_basename -v My_Box -k oem_disable_usbprotocol -v no
            // -k oem_manufacter_name -v __examplevendor.
            m_commandToSend = string.Format(
                COMMAND,
                string.Format("{0} {1} {2} {3} {4}",
                string.Format(OEM_MANUFACTER, quoteShellArgument(manufacturer)),
                string.Format(OEM_MODEL, quoteShellArgument(flexaData.UniqueId)),
                string.Format(OEM_BACKUP_BASENAME, getBackupName(flexaData.Name)),
                string.Format(OEM_DISABLE_USBPROTOCOL, "no"),
                string.Format(OEM_MANUFACTER_NAME, "__examplevendor"))
                );
            
        }

        private string getBackupName(string ttmName)
        {
            // Each single character outside [a-zA-Z0-9_] becomes one underscore, so "My Box-2"
            // gives "My_Box_2"; the result is inserted unquoted, and a null name throws
            // ArgumentNullException.
            return Regex.Replace(ttmName, @"((?![a-zA-Z0-9_]).)", "_");
        }

        private static string quoteShellArgument(string value)
        {
            // Wraps the value in single quotes and turns each embedded quote into '\'' (close,
            // escaped quote, reopen), so it's becomes 'it'\''s'; null becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new SendSSHCommandMacroActionToken(this, macro, m_commandToSend);
        }
    }
}
