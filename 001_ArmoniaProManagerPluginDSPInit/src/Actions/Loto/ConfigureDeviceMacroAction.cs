/*
 * Builds a device configuration file from an embedded text template and uploads it to the device
 * over SSH. The constructor captures module types, gains, compensations and Loto options from the
 * settings and reserves a temporary file path. When the macro checks whether the action can run,
 * the template placeholders are filled in and the text is written to that path, and the base check
 * runs only if that succeeds. The token then sends the command passed to its base, a read-write
 * remount of the device's static folder. When that command succeeds, the token copies the file by
 * SCP and deletes the temporary file whether the upload completes or fails.
 */
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Device;
using Caliburn.Micro;
using Newtonsoft.Json;
using PowersoftSDK.ArmoniaProMan.Common;
using PowersoftSDK.ArmoniaProMan.Common.Converters;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Macroing;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class ConfigureDeviceMacroAction : DeviceMacroAction
    {
        #region Constants
        /// <summary>
        /// Name of the embedded template under the ASSETS folder; the two are combined with
        /// Path.Combine when the template is read.
        /// </summary>
        private const string LOTO_CONFIGURATION_TEMPLATE    = "loto_configuration_template";
        /// <summary>
        /// For display devices, the template text made of '#' followed by this key is rewritten as
        /// the bare key, so the '#'-prefixed entries become plain ones.
        /// </summary>
        private const string CONFIGURATION_DISPLAY_FIRMWARE_KEY = "configuration_display_firmware";
        private const string DEFAULT_FIRMWARE_DISPLAY = "default_firmware_display";
        /// <summary>
        /// Used like CONFIGURATION_DISPLAY_FIRMWARE_KEY: its '#'-prefixed form in the template
        /// loses the '#' for display devices.
        /// </summary>
        private const string DEFAULT_DISPLAY_THEME_COLOR = "configuration_disable_color";
        private const string ASSETS                         = "assets";
        #endregion

        #region Variables
        /// <summary>
        /// Analog source count, read from the AnalogSourceCount entry of the parsed Loto
        /// configuration and written into {ANALOG_IN}.
        /// </summary>
        private readonly int m_analogicInputs;
        private readonly string m_configurationFilePath;
        private readonly int m_enumConfModule0;
        private readonly int m_enumConfModule1;
        /// <summary>
        /// Gains and compensations are stored as text formatted with N7 in invariant culture, so
        /// the template always gets '.' as decimal separator, e.g. 1.5 becomes "1.5000000". N
        /// formatting also adds ',' group separators from 1000 upward, e.g. "1,000.0000000".
        /// </summary>
        private readonly string m_gainModule0;
        private readonly string m_gainModule1;
        private readonly string m_gainCompensation0;
        private readonly string m_gainCompensation1;
        private readonly string m_uniqueId;
        private readonly bool m_hasAES3;
        private readonly bool m_isUserInteractionDisplay;
        /// <summary>
        /// Loto options for LEDs, banks and modes; a default set is built when the caller passes
        /// none.
        /// </summary>
        private readonly LotoModelData m_lotoData;
        #endregion

        /// <summary>
        /// settings.LotoModules, Gains and Compensations must each hold at least two entries, or
        /// indexing throws. The configuration map is parsed from the Loto data's own configuration
        /// id when given, otherwise from the model id in settings. Its AnalogSourceCount entry must
        /// be a boxed int for the unboxing cast to succeed.
        /// </summary>
        public ConfigureDeviceMacroAction(DeviceViewModel device, DSPInitSettings settings, LotoModelData lotoData = null) : base(device, 0)
        {
            m_Description = m_Name = "Configure model";

            m_enumConfModule0 = settings.LotoModules[0];
            m_enumConfModule1  = settings.LotoModules[1];

            m_gainModule0      = string.Format(CultureInfo.InvariantCulture, "{0:N7}",settings.Gains[0]);
            m_gainModule1      = string.Format(CultureInfo.InvariantCulture, "{0:N7}",settings.Gains[1]);

            m_gainCompensation0 = string.Format(CultureInfo.InvariantCulture, "{0:N7}", settings.Compensations[0]);
            m_gainCompensation1 = string.Format(CultureInfo.InvariantCulture, "{0:N7}", settings.Compensations[1]);

            m_uniqueId         = settings.ModelUniqueID;
            m_hasAES3 = settings.HasAES3;
            m_isUserInteractionDisplay = settings.IsUserInteractionDisplay;

            var map = Utils.ParseLotoConfiguration(lotoData == null ? settings.ModelUniqueID : lotoData.ConfigurationUniqueId);

            m_analogicInputs = (int) map["AnalogSourceCount"];

            // Without caller Loto data, defaults apply: six memory banks, bank navigation mode,
            // mute in energy save, external pots off, all external LEDs set to None and an empty
            // bank list, so every bank LED placeholder later gets the None colour.
            if (lotoData == null)
            {
                lotoData = new LotoModelData()
                {
                    IsLastBankReservedToUser = false,
                    LotoBanks = new BindableCollection<LotoBank>(),
                    SelectedMemoryBanks = 6,
                    MemoryNavigationBankMode = true,
                    EnergySaveModeMute = true,
                    TestSysModeSpeaker = false,
                    ExternalVolumePOTsEnable = false,
                    OnExternalLedColor = LotoLedColorsEnum.None,
                    MatchingExternalLedColor = LotoLedColorsEnum.None,
                    InputClipExternalLedColor = LotoLedColorsEnum.None,
                    OutpuClipExternalLedColor = LotoLedColorsEnum.None,
                    OutputLimitExternalLedColor = LotoLedColorsEnum.None,
                    EnergySaveExternalLedColor = LotoLedColorsEnum.None,
                    SpareButtonMode = SpareButtonModeEnum.NoSpareModBusRack,
                };
            }

            m_lotoData = lotoData;
            // Path.GetTempFileName creates an empty file right away. The token receives this path
            // and deletes the file after the upload.
            m_configurationFilePath = Path.GetTempFileName();
            
        }

        /// <summary>
        /// Maps a LED colour enum through its colour attribute converter; when the converter
        /// returns null, the placeholder gets "0".
        /// </summary>
        private string getFirmwareColor(LotoLedColorsEnum color)
        {
            var c = EnumToColorAttributeConverter.Default.Convert(color, null, null, null);
            if (c == null) return 0.ToString();
            return c.ToString();
        }

        /// <summary>
        /// Returns false when the template resource is missing or blank, when the spare button mode
        /// or the colour palette has no default value attribute, or when writing the file fails;
        /// otherwise the filled text is written to the temporary path and true is returned.
        /// </summary>
        private bool makeConfigurationFile()
        {
            var rawFile = Utils.GetEmbeddedResource(Path.Combine(ASSETS, LOTO_CONFIGURATION_TEMPLATE), Assembly.GetExecutingAssembly());
            if (string.IsNullOrWhiteSpace(rawFile)) return false;

            var spareButtonMode = EnumToDefaultValueAttributeConverter.Default.Convert(m_lotoData.SpareButtonMode, null, null, null);

            if (spareButtonMode == null) return false;

            // Carriage returns are stripped first, so the written text keeps only '\n' line
            // breaks. Booleans become 0/1 flags, and some are inverted: ENERGY_MODE is 0 when mute
            // on energy save is set, DISABLE_EXT_VCA is 0 when external pots are enabled, and
            // DISABLE_AES3 is 0 when AES3 is present. IN_GAIN is always 1 and EXT_LED_COLOR_1
            // always gets the None colour.
            string configurantionFile = rawFile
                            .Replace("\r", string.Empty)
                            .Replace("{MODULE_0}", m_enumConfModule0.ToString())
                            .Replace("{MODULE_1}", m_enumConfModule1.ToString())
                            .Replace("{OUT_GAIN_MODULE_0}", m_gainModule0)
                            .Replace("{OUT_GAIN_MODULE_1}", m_gainModule1)
                            .Replace("{GAIN_COMPENSATION_0}", m_gainCompensation0)
                            .Replace("{GAIN_COMPENSATION_1}", m_gainCompensation1)
                            .Replace("{IN_GAIN}", 1.ToString())
                            .Replace("{UNIQUE_ID}", m_uniqueId)
                            .Replace("{ANALOG_IN}", m_analogicInputs.ToString())
                            .Replace("{LED_MODE}", m_lotoData.MemoryNavigationBankMode ? "bank" : "linear")
                            .Replace("{USER_SNAPSHOT}", (m_lotoData.IsLastBankReservedToUser ? 1 : 0).ToString())
                            .Replace("{ENERGY_MODE}", (m_lotoData.EnergySaveModeMute ? 0 : 1).ToString())
                            .Replace("{DISABLE_EXT_VCA}", (m_lotoData.ExternalVolumePOTsEnable ? 0 : 1).ToString())
                            .Replace("{BUTTON_SPARE_MODE}", spareButtonMode.ToString())
                            .Replace("{EXT_LED_COLOR_0}", getFirmwareColor(m_lotoData.MatchingExternalLedColor))
                            .Replace("{EXT_LED_COLOR_1}", getFirmwareColor(LotoLedColorsEnum.None))
                            .Replace("{EXT_LED_COLOR_2}", getFirmwareColor(m_lotoData.EnergySaveExternalLedColor))
                            .Replace("{EXT_LED_COLOR_3}", getFirmwareColor(m_lotoData.OutpuClipExternalLedColor))
                            .Replace("{EXT_LED_COLOR_4}", getFirmwareColor(m_lotoData.OutputLimitExternalLedColor))
                            .Replace("{EXT_LED_COLOR_5}", getFirmwareColor(m_lotoData.InputClipExternalLedColor))
                            .Replace("{EXT_LED_COLOR_6}", getFirmwareColor(m_lotoData.OnExternalLedColor))
                            .Replace("{DISABLE_AES3}", (m_hasAES3 ? 0 : 1).ToString());

            // Only for user interaction display devices are the '#'-prefixed display keys
            // rewritten and their value placeholders filled. For other devices, those lines and
            // placeholders stay exactly as in the template.
            if (m_isUserInteractionDisplay)
            {
                var colorPalette = EnumToDefaultValueAttributeConverter.Default.Convert(m_lotoData.SelectedColorPalette, null, null, null);
                if (colorPalette == null) return false;

                configurantionFile = configurantionFile
                                .Replace($"#{CONFIGURATION_DISPLAY_FIRMWARE_KEY}", CONFIGURATION_DISPLAY_FIRMWARE_KEY)
                                .Replace($"#{DEFAULT_DISPLAY_THEME_COLOR}", DEFAULT_DISPLAY_THEME_COLOR)
                                .Replace("{FIRMWARE_DISPLAY}", DEFAULT_FIRMWARE_DISPLAY)
                                .Replace("{DISPLAY_THEME_COLOR}", colorPalette.ToString());
            }

            // Fills {BANK_LED_COLOR_0} to {BANK_LED_COLOR_5}. A slot past LotoBanks.Count, or
            // whose bank is not enabled, gets the None colour; e.g. with two banks where only the
            // first is enabled, slot 0 gets that bank's colour and slots 1 to 5 get None.
            for (int i = 0; i < 6; i++)
            {
                LotoLedColorsEnum bankColor = LotoLedColorsEnum.None;
                if(i < m_lotoData.LotoBanks.Count && m_lotoData.LotoBanks[i].IsEnabled == true)
                    bankColor = m_lotoData.LotoBanks[i].BankColor;

                // The doubled braces in the interpolated string produce literal braces, e.g. i = 3
                // gives "{BANK_LED_COLOR_3}".
                configurantionFile = configurantionFile.Replace($"{{BANK_LED_COLOR_{i}}}", getFirmwareColor(bankColor));
            }
        
            try
            {
                // A write error is logged and reported as false, so OnCanExecute fails instead of
                // throwing.
                File.WriteAllText(m_configurationFilePath, configurantionFile);
            }
            catch (Exception e)
            {
                IoC.Get<ILog>().Error(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Regenerates the file on every check. skip is assigned first so it has a value when file
        /// creation fails and the short-circuit never reaches the base check.
        /// </summary>
        protected override bool OnCanExecute(MacroActionArgs actionArgs, out bool skip)
        {
            skip = false;
            return makeConfigurationFile() && base.OnCanExecute(actionArgs, out skip);
        }

        /// <summary>
        /// The token gets the same path that makeConfigurationFile writes, so it uploads whatever
        /// the last check produced.
        /// </summary>
        public override MacroActionToken CreateToken(Macro macro)
        {
            return new ConfigureDeviceMacroActionToken(this, macro, m_configurationFilePath);
        }
    }

    #region Token
    public class ConfigureDeviceMacroActionToken : SendSSHCommandMacroActionToken
    {
        /// <summary>
        /// Command handed to the base SSH token; it makes the folder that holds
        /// SCP_SETTINGS_IN_PATH writable before the upload starts.
        /// </summary>
        private const string MOUNT_WRITE_PAM_PATH    = "mount -o rw,remount /opt/device/static/";
        private const string SCP_SETTINGS_IN_PATH      = "/opt/device/static/model_settings1";
        private readonly string m_configurationFilePath;

        public ConfigureDeviceMacroActionToken(MacroAction action, Macro macro, string configurationFilePath) : base(action, macro, MOUNT_WRITE_PAM_PATH)
        {
            m_configurationFilePath = configurationFilePath;
        }

        /// <summary>
        /// Handlers are removed first, so later events on the shared connection no longer reach
        /// this token. The temporary file is then deleted and success is signalled.
        /// </summary>
        private void m_connection_ScpUploadCompleted(PowersoftSDK.ArmoniaProMan.Security.SecureConnection obj, PowersoftSDK.ArmoniaProMan.Security.ScpUploadCompletedEventArgs e)
        {
            detachHandlers();
            File.Delete(m_configurationFilePath);
            base.SignalSuccess();
        }

        /// <summary>
        /// On an SCP error, the temporary file is deleted and failure is signalled before the
        /// handlers are removed.
        /// </summary>
        private void m_connection_ScpErrorOccurred(PowersoftSDK.ArmoniaProMan.Security.SecureConnection obj, Renci.SshNet.Common.ExceptionEventArgs e)
        {
            File.Delete(m_configurationFilePath);
            SignalFailure();
            detachHandlers();
        }

        private void detachHandlers()
        {
            m_connection.ScpErrorOccurred -= m_connection_ScpErrorOccurred;
            m_connection.ScpUploadCompleted -= m_connection_ScpUploadCompleted;
        }

        private void scpASPKFiles()
        {
        }

        /// <summary>
        /// Each handler is removed before it is added, so repeated calls leave exactly one
        /// subscription per event. The send is asynchronous and ends in one of the two handlers
        /// above.
        /// </summary>
        private void scpConfigurationFile()
        {
            m_connection.ScpErrorOccurred -= m_connection_ScpErrorOccurred;
            m_connection.ScpErrorOccurred += m_connection_ScpErrorOccurred;
            m_connection.ScpUploadCompleted -= m_connection_ScpUploadCompleted;
            m_connection.ScpUploadCompleted += m_connection_ScpUploadCompleted;
            m_connection.SendFileAsync(m_configurationFilePath, SCP_SETTINGS_IN_PATH);
        }

        protected override void OnAborted()
        {
        }

        /// <summary>
        /// Runs once the remount command has succeeded, and starts the upload.
        /// </summary>
        protected override void OnSSHCommandSuccess()
        {
            scpConfigurationFile();
        }

        protected override void OnPaused() { }

        protected override void OnReset() { }
    }
    #endregion
}
