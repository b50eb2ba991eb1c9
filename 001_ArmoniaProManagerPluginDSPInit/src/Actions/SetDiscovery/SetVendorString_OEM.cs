/*
 * Writes a vendor string to a device, using the command type that matches the device's DSP type.
 * The action pads the string with NUL characters to 50, and CreateToken chooses the token's
 * command type. The token copies the string and module id from the action and, at execution,
 * builds that command and sends it to the target. Only the Adau command carries the module id.
 */
using System;
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Audio.Common.DSP4.Commands;
using IPALProtocol.Commands;
using PowersoftSDK.ArmoniaProMan.Common.Enum;
using PowersoftSDK.Entities;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetDiscovery
{
    public class SetVendorStringMacroAction : DeviceMacroAction
    {
        public string DiscoveryString { get; private set; }

        /// <summary>
        /// The format has no {0}, so the manufacturer does not appear in the result: "Mfr", "F",
        /// "M2", "123" gives "|F|M2|123", which starts with '|'.
        /// </summary>
        public SetVendorStringMacroAction(DeviceViewModel device, uint moduleId, string manufacturer, string family, string model, string serial,
            MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null) :
            this(device, moduleId, string.Format("|{1}|{2}|{3}", manufacturer, family, model, serial), isSupportedBy, canExecute)
        { }

        public SetVendorStringMacroAction(DeviceViewModel device, uint moduleId, string discoveryString,
            MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null)
            : base(device, moduleId, isSupportedBy, canExecute)
        {
            string desc = "Setting vendor string";

            m_Name = desc;
            m_Description = desc;
            DiscoveryString = PadToLength(discoveryString);
            m_FaultStep = (FaultStep) 16;
        }

        /// <summary>
        /// Strings of 50 characters or more are kept unchanged.
        /// </summary>
        private string PadToLength(string discoveryString)
        {
            return discoveryString.PadRight(50, '\0');
        }
        
        /// <summary>
        /// Each DSP type maps to the command class later built in ExecuteCommand for the same type,
        /// so the cast to T succeeds. Any type not listed throws ArgumentOutOfRangeException.
        /// </summary>
        public override MacroActionToken CreateToken(Macro macro)
        {
            switch (Device.DspType)
            {
                case DspType.DSPL:
                    return new SetVendorStringMacroActionToken<PowersoftSDK.Audio.Common.DSP4.Commands.SetVendorString>(this, macro);
                case DspType.ADAU:
                case DspType.XpowerInside:
                case DspType.NetWiz:
                case DspType.XpowerL1200:
                case DspType.XpowerML1000:
                    return new SetVendorStringMacroActionToken<PowersoftSDK.Audio.Common.Adau.Commands.SetVendorString>(this, macro);
                case DspType.IPAL:
                case DspType.M_DRIVE:
                    return new SetVendorStringMacroActionToken<SetVendorStringCommand>(this, macro);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public class SetVendorStringMacroActionToken<T>: CommandMacroActionToken<T> where T: Command
    {
        public uint ModuleId { get; private set; }
        public string DiscoveryString { get; private set; }
        private readonly DspType m_dspType;

        /// <summary>
        /// The action must be a SetVendorStringMacroAction, since its module id and string are read
        /// through the cast.
        /// </summary>
        public SetVendorStringMacroActionToken(DeviceMacroAction action, Macro macro) : base(action, macro)
        {
            SetVendorStringMacroAction discoveryStringMacroAction = action as SetVendorStringMacroAction;
            ModuleId = discoveryStringMacroAction.ModuleId;
            DiscoveryString = discoveryStringMacroAction.DiscoveryString;
            m_dspType = action.Device.DspType;
        }

        /// <summary>
        /// The base runs first, then the command is built from the stored string and sent to the
        /// target, which must be a RemoteEntity.
        /// </summary>
        protected override void ExecuteCommand(MacroActionArgs actionArgs)
        {
            base.ExecuteCommand(actionArgs);
            RemoteEntity remoteEntity = actionArgs.Target as RemoteEntity;

            switch (m_dspType)
            {
                case DspType.DSPL:
                    m_command = (T) Convert.ChangeType(new PowersoftSDK.Audio.Common.DSP4.Commands.SetVendorString(DiscoveryString), typeof(T));
                    break;
                case DspType.ADAU:
                case DspType.XpowerInside:
                case DspType.NetWiz:
                case DspType.XpowerL1200:
                case DspType.XpowerML1000:
                    m_command = (T) Convert.ChangeType(new PowersoftSDK.Audio.Common.Adau.Commands.SetVendorString(ModuleId, DiscoveryString), typeof(T));
                    break;
                case DspType.IPAL:
                case DspType.M_DRIVE:
                    m_command = (T) Convert.ChangeType(new SetVendorStringCommand(DiscoveryString), typeof(T));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            remoteEntity.Execute(m_command);
        }
    }
}
