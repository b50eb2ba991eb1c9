/*
 * Sets a device's name with a protocol command chosen by the device's DSP type. The action stores
 * the name, padded with NUL characters to 50 for every type except DSPL, and CreateToken picks the
 * generic token's command type from the same DSP type. The token copies the name and module id
 * from the action and, at execution, builds the matching command and sends it to the target
 * entity.
 */
using System;
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Audio.Common.Adau.Commands;
using PowersoftSDK.Audio.Common.DSP4.Commands;
using PowersoftSDK.ArmoniaProMan.Common.Enum;
using IPALProtocol.Commands;
using PowersoftSDK.Entities;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetDiscovery
{
    public class SetDeviceNameMacroAction : DeviceMacroAction
    {
        public string DeviceName { get; private set; }

        public SetDeviceNameMacroAction(DeviceViewModel device, string deviceName,
            MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null)
            : base(device, 0, isSupportedBy, canExecute)
        {
            string desc = string.Format("Setting device name to {0}", deviceName);

            m_Name = desc;
            m_Description = desc;
            // Padding reads Device.DspType, so the device must already be set by the base
            // constructor. E.g. "Amp1" becomes 4 characters plus 46 NULs on non-DSPL devices;
            // names of 50 characters or more are left unchanged.
            DeviceName = PadToLength(deviceName);
            m_FaultStep = (FaultStep) 16;
        }

        private string PadToLength(string topad)
        {
            if(Device.DspType == DspType.DSPL)
                return topad;

            return topad.PadRight(50, '\0');
        }
        

        /// <summary>
        /// The command type chosen here must match the one built in ExecuteCommand for the same DSP
        /// type, or the cast to T there fails. Any DSP type not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override MacroActionToken CreateToken(Macro macro)
        {
            switch (Device.DspType)
            {
                case DspType.ADAU:
                case DspType.XpowerInside:
                case DspType.NetWiz:
                case DspType.XpowerL1200:
                case DspType.XpowerML1000:
                    return new SetDeviceNameMacroActionToken<SetDeviceNameCommand>(this,macro);
                case DspType.DSPL:
                    return new SetDeviceNameMacroActionToken<SetName>(this, macro);
                case DspType.IPAL:
                case DspType.M_DRIVE:
                    return new SetDeviceNameMacroActionToken<SetNameCommand>(this, macro);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public class SetDeviceNameMacroActionToken<T>: CommandMacroActionToken<T> where T: Command
    {
        public uint ModuleId { get; private set; }
        public string DeviceName { get; private set; }
        private readonly DspType m_dspType;

        /// <summary>
        /// The action must be a SetDeviceNameMacroAction, since its module id and name are read
        /// through the cast.
        /// </summary>
        public SetDeviceNameMacroActionToken(DeviceMacroAction action, Macro macro) : base(action, macro)
        {
            SetDeviceNameMacroAction deviceNameMacroAction = action as SetDeviceNameMacroAction;
            ModuleId = deviceNameMacroAction.ModuleId;
            DeviceName = deviceNameMacroAction.DeviceName;
            m_dspType = action.Device.DspType;
        }

        /// <summary>
        /// The base runs first. Then a new command is built from the stored name and sent to the
        /// target, which must be a RemoteEntity. Convert.ChangeType returns the object as is only
        /// when it already is of type T.
        /// </summary>
        protected override void ExecuteCommand(MacroActionArgs actionArgs)
        {
            base.ExecuteCommand(actionArgs);
            RemoteEntity remoteEntity = actionArgs.Target as RemoteEntity;

            switch (m_dspType)
            {
                case DspType.DSPL:
                    m_command = (T) Convert.ChangeType(new SetName(DeviceName), typeof(T));
                    break;
                case DspType.ADAU:
                case DspType.XpowerInside:
                case DspType.NetWiz:
                case DspType.XpowerL1200:
                case DspType.XpowerML1000:
                    m_command = (T)Convert.ChangeType(new SetDeviceNameCommand(DeviceName), typeof(T));
                    break;
                case DspType.IPAL:
                case DspType.M_DRIVE:
                    m_command = (T) Convert.ChangeType(new SetNameCommand(DeviceName), typeof(T));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            remoteEntity.Execute(m_command);
        }
    }
}
