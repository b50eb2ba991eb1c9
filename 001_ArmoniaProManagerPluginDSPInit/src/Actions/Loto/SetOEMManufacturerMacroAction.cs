/*
 * Macro action that writes the OEM data to the device by running a device-side tool with key and
 * value arguments over SSH. The whole command line is built once in the constructor, so later
 * changes to its inputs do not affect it.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Macroing;
using System.Text.RegularExpressions;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class SetOEMManufacturerMacroAction : DeviceMacroAction
    {
        private const string COMMAND = "/opt/device/bin/x8-write_oem_manufacter --remount --filename=/opt/device/static/oem_manufacter {0}";
        private const string OEM_MANUFACTER = "-k oem_manufacter -v {0}";
        private const string OEM_MANUFACTER_NAME = "-k oem_manufacter_name -v {0}";
        private const string OEM_MODEL = "-k oem_model -v {0}";
        private const string OEM_BACKUP_BASENAME = "-k oem_backup_basename -v {0}";
        private const string OEM_SW_MODEL = "-k oem_sw_model -v {0}";
        private const string OEM_SERIAL = "-k oem_serial -v {0}";

        private readonly string m_commandToSend;

        public SetOEMManufacturerMacroAction(DeviceViewModel device, string manufacturer, string serial, LotoModelData lotoData)
            : base(device, 0, null, null)
        {
            m_Description = m_Name = "Set OEM Manufacturer";
            // Model and software model both take the model's UniqueId. The manufacturer-name value
            // is a fixed literal passed unquoted.
            m_commandToSend = string.Format(COMMAND,
                string.Format("{0} {1} {2} {3} {4} {5}",
                string.Format(OEM_MANUFACTER, quoteArgument(manufacturer)),
                string.Format(OEM_MODEL, quoteArgument(lotoData.UniqueId)),
                string.Format(OEM_BACKUP_BASENAME, getBackupName(lotoData.Name)),
                string.Format(OEM_SW_MODEL, quoteArgument(lotoData.UniqueId)),
                string.Format(OEM_SERIAL, quoteArgument(serial)),
                string.Format(OEM_MANUFACTER_NAME, "__examplevendor")));
        }

        /// <summary>
        /// Turns every character outside letters, digits and underscore into an underscore, so "Mix
        /// Pro-2" gives "Mix_Pro_2". A null name throws ArgumentNullException.
        /// </summary>
        private string getBackupName(string lotoName)
        {
            return Regex.Replace(lotoName, @"((?![a-zA-Z0-9_]).)", "_");
        }

        /// <summary>
        /// Wraps the value in single quotes and turns each embedded quote into '\'' so the shell
        /// reads it literally. Null becomes '', and it's becomes 'it'\''s'.
        /// </summary>
        private static string quoteArgument(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }

        #region Methods

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new SendSSHCommandMacroActionToken(this, macro, m_commandToSend);
        }

        #endregion Methods
    }
}
