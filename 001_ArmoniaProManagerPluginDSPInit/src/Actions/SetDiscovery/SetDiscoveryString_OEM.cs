/*
 * Writes a discovery string to a device module. The string is either given whole or built as
 * manufacturer|family|model|serial, then padded with NUL characters to 50. The description comes
 * from a localized resource formatted with the string and the module id. The token uses a DSP4
 * command without the module id for DSPL devices and an Adau command with it for ADAU, NetWiz and
 * the Xpower types; IPAL and M_DRIVE throw NotImplementedException when executed.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Audio.Common.DSP4.Commands;
using PowersoftSDK.ArmoniaProMan.Common.Enum;
using PowersoftSDK.Globalization;
using PowersoftSDK.Entities;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetDiscovery
{
    public class SetDiscoveryStringMacroAction : DeviceMacroAction
    {
        public string DiscoveryString { get; private set; }

        /// <summary>
        /// Example: "Mfr", "F", "M2", "123" gives "Mfr|F|M2|123" before padding.
        /// </summary>
        public SetDiscoveryStringMacroAction(DeviceViewModel device, uint moduleId, string manufacturer, string family, string model, string serial,
            MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null) : 
            this(device, moduleId, string.Format("{0}|{1}|{2}|{3}", manufacturer, family, model, serial), isSupportedBy, canExecute)
        { }

        public SetDiscoveryStringMacroAction(DeviceViewModel device, uint moduleId, string discoveryString,
            MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null)
            : base(device, moduleId, isSupportedBy, canExecute)
        {
            string desc = string.Format(LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, "OEM_MacroAction_SetDiscoveryString"), discoveryString, moduleId);

            m_Name = desc;
            m_Description = desc;
            DiscoveryString = PadToLength(discoveryString);
            m_FaultStep = (FaultStep)16;
        }

        private string PadToLength(string discoveryString)
        {
            // Strings of 50 characters or more are kept unchanged.
            return discoveryString.PadRight(50, '\0');
        }

        /// <summary>
        /// Every type except DSPL gets the Adau command token, IPAL and M_DRIVE included; those two
        /// then throw in ExecuteCommand.
        /// </summary>
        public override MacroActionToken CreateToken(Macro macro)
        {
            if (Device.DspType == DspType.DSPL)
                return new SetDiscoveryStringMacroActionToken<PowersoftSDK.Audio.Common.DSP4.Commands.SetDiscoveryString>(this, macro);

            return new SetDiscoveryStringMacroActionToken<PowersoftSDK.Audio.Common.Adau.Commands.SetDiscoveryString>(this, macro);
        }
    }

    public class SetDiscoveryStringMacroActionToken<T>: CommandMacroActionToken<T> where T: Command
    {
        public uint ModuleId { get; private set; }
        public string DiscoveryString { get; private set; }
        private readonly DspType m_dspType;

        /// <summary>
        /// The action must be a SetDiscoveryStringMacroAction, since its module id and string are
        /// read through the cast.
        /// </summary>
        public SetDiscoveryStringMacroActionToken(DeviceMacroAction action, Macro macro) : base(action,macro)
        {
            SetDiscoveryStringMacroAction discoveryStringMacroAction = action as SetDiscoveryStringMacroAction;
            ModuleId = discoveryStringMacroAction.ModuleId;
            DiscoveryString = discoveryStringMacroAction.DiscoveryString;
            m_dspType = action.Device.DspType;
        }

        /// <summary>
        /// The base runs first, then the command is built from the stored string and sent to the
        /// target entity. The built command is cast to T, so it must be the type CreateToken chose
        /// for the same DSP type.
        /// </summary>
        protected override void ExecuteCommand(MacroActionArgs actionArgs)
        {
            base.ExecuteCommand(actionArgs);
            RemoteEntity remoteEntity = actionArgs.Target as RemoteEntity;

            switch (m_dspType)
            {
                case DspType.ADAU:
                case DspType.XpowerInside:
                case DspType.NetWiz:
                case DspType.XpowerML1000:
                case DspType.XpowerL1200:
                    m_command = (T)System.Convert.ChangeType(new PowersoftSDK.Audio.Common.Adau.Commands.SetDiscoveryString(ModuleId, DiscoveryString), typeof(T));
                    break;
                case DspType.DSPL:
                    m_command = (T)System.Convert.ChangeType(new PowersoftSDK.Audio.Common.DSP4.Commands.SetDiscoveryString(DiscoveryString), typeof(T));
                    break;
                case DspType.IPAL:
                case DspType.M_DRIVE:
                    throw new System.NotImplementedException();
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            ((RemoteEntity) actionArgs.Target).Execute(m_command);
        }
    }
}
