/*
 * Builds and sends one parameter write when the macro step runs. For devices that are not DSPL it
 * sends a SetCustomParameter command, addressed by module id and by the offset and size taken from
 * ParameterInfo. For DSPL it maps the parameter type to a specific adjust, temperature or SOA
 * command. The channel mapping is 1-based to 0-based, the same as in SetParameterMacroAction, but
 * here it has no module offset.
 */
using System;
using PowersoftSDK.Audio.Common.Adau.Commands;
using PowersoftSDK.Audio.Common.DSP4.Commands.AdjustFactorStruct;
using PowersoftSDK.Audio.Common.DSP4.Commands.LitemodSoa;
using PowersoftSDK.Audio.Common.DSP4.Commands.Misc;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Audio.Common.DSP4;
using PowersoftSDK.Entities;
using PowersoftSDK.Network;
using PowersoftSDK.Macroing;


namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetParameter
{
    public class SetParameterMacroActionToken : CommandMacroActionToken<Command>
    {
        private DspType m_dspType;

        public SetParameterMacroActionToken(DeviceMacroAction action, Macro macro) : base(action, macro)
        {
            var setParameterAction = action as SetParameterMacroAction;

            ModuleId = setParameterAction.ModuleId;
            ParameterInfo = setParameterAction.ParameterInfo;
            m_dspType = action.Device.DspType;
        }

        public uint ModuleId { get; private set; }

        public ParameterInfo ParameterInfo { get; private set; }

        protected override void ExecuteCommand(MacroActionArgs actionArgs)
        {
            base.ExecuteCommand(actionArgs);

            var remote = (RemoteEntity)actionArgs.Target;
            if (m_dspType != DspType.DSPL)
            {
                // The value is cast to int before it is written at the parameter's offset and
                // size.
                m_command = new SetCustomParameter(ModuleId,
                    ParameterInfo.getOffset(), ParameterInfo.getSize(),(int)ParameterInfo.Value);
            }
            else
            {
                // A channel of 0 or less falls back to Channel1. Otherwise channel n becomes
                // identifier value n-1, without any offset for ModuleId.
                var channel = DSPChannelIdentifier.Channel1;
                if (ParameterInfo.Channel > 0)
                {
                    channel = (DSPChannelIdentifier)(byte)(ParameterInfo.Channel - 1);
                }

                switch (ParameterInfo.Type)
                {
                    case (enParameterType)EnumParameterType.CURRENT_SCALE:
                        m_command = new SetAdjustCurrentScaleFactor(channel, ParameterInfo.Value);
                        break;
                    case (enParameterType)EnumParameterType.VOLTAGE_SCALE:
                        m_command = new SetAdjustOutputScaleFactor(channel, ParameterInfo.Value);
                        break;
                    case (enParameterType)EnumParameterType.VOLTAGE_SCALE_DIVIDER:
                        m_command = new SetAdjustOutputVoltageScaleFactor(channel, ParameterInfo.Value);
                        break;
                    case (enParameterType)EnumParameterType.COMPENSATION_CAPACITOR:
                        m_command = new SetAdjustOutputCapacitorValue(channel, ParameterInfo.Value);
                        break;
                    case (enParameterType)EnumParameterType.TEMPERATURE_CORRECTION:
                        // ModuleId 0 selects Module_1 and any other id selects Module_2.
                        if (ModuleId == 0)
                        {
                            m_command = new SetTemperatureCorrection(ModuleIdentifier.Module_1, ParameterInfo.Value);
                        }
                        else
                        {
                            m_command = new SetTemperatureCorrection(ModuleIdentifier.Module_2, ParameterInfo.Value);
                        }

                        break;
                    case (enParameterType)EnumParameterType.SOA_LIMITER_ENABLE:
                        // Any nonzero value enables the limiter.
                        var isEnable = Convert.ToBoolean(ParameterInfo.Value);
                        m_command = new SetLitemodSoaEnable(isEnable);
                        break;
                    case (enParameterType)EnumParameterType.ADVANCED_SNA_CLIP_SOA:
                        m_command = new SetLitemodSoaClipLimiter(ParameterInfo.Value);
                        break;
                    case (enParameterType)EnumParameterType.ADVANCED_SNA_IMAX_SOA:
                        m_command = new SetLitemodSoaCurrentLimiter(ParameterInfo.Value);
                        break;
                    case (enParameterType)EnumParameterType.ADVANCED_SNA_HFL_SOA:
                        // Only this SOA command receives the value converted with Convert.ToInt32.
                        m_command = new SetLitemodSoaHiFreqLimiterTh(Convert.ToInt32(ParameterInfo.Value));
                        break;
                    case (enParameterType)EnumParameterType.ADVANCED_SNA_TEMP_MAX_SOA:
                        m_command = new SetLitemodSoaTempLimiterMax(ParameterInfo.Value);
                        break;
                    case (enParameterType)EnumParameterType.ADVANCED_SNA_TEMP_LIM_SOA:
                        m_command = new SetLitemodSoaTempLimiterLimit(ParameterInfo.Value);
                        break;
                    default:
                        // An unhandled type returns before anything is sent. The base command step
                        // has already run by this point.
                        return;
                }
            }

            remote.Execute(m_command);
        }
    }
}
