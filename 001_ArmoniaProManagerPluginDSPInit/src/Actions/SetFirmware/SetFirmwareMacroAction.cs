/*
 * Describes a firmware-update step for one module of a device. It holds the firmware bytes and
 * marks the fault step as FirmwarePreparation. CreateToken picks the command type that the token
 * will build from the device's DSP type.
 */
using System;
using ArmoniaProManager.Plugin.DSPInit.Device;
using IPALProtocol.Commands;
using PowersoftSDK.Audio.Common.Adau.Commands;
using PowersoftSDK.Audio.Common.DSP4.Commands;
using PowersoftSDK.Entities;
using PowersoftSDK.Macroing;
using PowersoftSDK.ArmoniaProMan.Common.Enum;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetFirmware
{
    public class SetFirmwareMacroAction : DeviceMacroAction
    {
        public SetFirmwareMacroAction(DeviceViewModel device, uint moduleId, byte[] firmwareData, MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null) 
            : base(device, moduleId, isSupportedBy, canExecute)
        {
            var name = "Updating firmware";
            m_Name = name;
            m_Description = name;
            FirmwareData = firmwareData;

            // If this step fails, the failure is reported as the firmware preparation stage.
            m_FaultStep = FaultStep.FirmwarePreparation;
        }

        public byte[] FirmwareData { get; private set; }

        public override MacroActionToken CreateToken(Macro macro)
        {
            // The generic argument chosen here must match the command that
            // SetFirmwareMacroActionToken builds for the same DSP type. Otherwise the cast to T at
            // execution fails.
            switch (Device.DspType)
            {
                case DspType.DSPL:
                    return new SetFirmwareMacroActionToken<UpdateFirmware>(this, macro);
                case DspType.ADAU:
                case DspType.Katana1250:
                case DspType.Katana1800:
                case DspType.Katana2500:
                case DspType.Katana3600:
                    return new SetFirmwareMacroActionToken<UpdateFirmwareCommand>(this, macro);               
                case DspType.M_DRIVE:
                case DspType.IPAL:
                    return new SetFirmwareMacroActionToken<FirmwareUpdateCommand>(this, macro);
                default:
                    // Any DSP type that is not listed throws here, before a token exists.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
