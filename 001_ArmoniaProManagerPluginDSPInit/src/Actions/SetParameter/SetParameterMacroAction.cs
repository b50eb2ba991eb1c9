/*
 * Describes a step that writes one parameter to a device. For devices that are not DSPL,
 * CreateToken returns a SetParameterMacroActionToken, which builds a custom-parameter command when
 * it runs. For DSPL devices the specific command is built here, at token creation, and wrapped in
 * a GenericCommandMacroActionToken. A parameter type that is not handled yields a null token.
 */
using System;
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Audio.Common.DSP4.Commands.AdjustFactorStruct;
using PowersoftSDK.Audio.Common.DSP4.Commands.LitemodSoa;
using PowersoftSDK.Audio.Common.DSP4.Commands.Misc;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Audio.Common.DSP4;
using PowersoftSDK.Entities;
using PowersoftSDK.Macroing;
using ParameterInfo = PowersoftSDK.ArmoniaProMan.Common.Model.ParameterInfo;


namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetParameter
{
    public class SetParameterMacroAction : DeviceMacroAction
    {
        public SetParameterMacroAction(DeviceViewModel device, uint moduleId, ParameterInfo parameterInfo, MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null) 
            : base(device, moduleId, isSupportedBy, canExecute)
        {
            // The step name is built from the parameter's type and value as text.
            var name = $"Setting parameter {parameterInfo.Type.ToString()} to {parameterInfo.Value.ToString()}";
            m_Name = name;
            m_Description = name;
            ParameterInfo = parameterInfo;
        }

        public ParameterInfo ParameterInfo { get; private set; }

        public override MacroActionToken CreateToken(Macro macro)
        {
            if (Device.DspType != DspType.DSPL)
            {
                return new SetParameterMacroActionToken(this, macro);
            }
            else
            {
                // ParameterInfo.Channel is 1-based and DSPChannelIdentifier is 0-based. A channel
                // of 0 or less falls back to Channel1, and channel 3 becomes identifier value 2.
                var channel = DSPChannelIdentifier.Channel1;
                if (ParameterInfo.Channel > 0)
                {
                    channel = (DSPChannelIdentifier)(byte)(ParameterInfo.Channel - 1);
                }

                switch (ParameterInfo.Type)
                {
                    // The four adjust-factor types shift the channel by two per module. For
                    // example, Channel 2 on ModuleId 1 gives 1 + 2 = identifier value 3. ModuleId
                    // 0 leaves the channel unchanged.
                    case (enParameterType)EnumParameterType.CURRENT_SCALE:
                        channel = channel + (byte)(ModuleId * 2);
                        var commandCurrentScale =
                            new SetAdjustCurrentScaleFactor(channel,
                                ParameterInfo.Value);
                        return new GenericCommandMacroActionToken<SetAdjustCurrentScaleFactor>(this, commandCurrentScale, macro);
                    case (enParameterType)EnumParameterType.VOLTAGE_SCALE:
                        channel = channel + (byte)(ModuleId * 2);
                        var commandVoltageScale =
                            new SetAdjustOutputScaleFactor(channel,
                                ParameterInfo.Value);
                        return new GenericCommandMacroActionToken<SetAdjustOutputScaleFactor>(this, commandVoltageScale, macro);
                    case (enParameterType)EnumParameterType.VOLTAGE_SCALE_DIVIDER:
                        channel = channel + (byte)(ModuleId * 2);
                        var commandVoltageScaleDivider =
                            new SetAdjustOutputVoltageScaleFactor(channel,
                                ParameterInfo.Value);
                        return new GenericCommandMacroActionToken<SetAdjustOutputVoltageScaleFactor>(this, commandVoltageScaleDivider, macro);
                    case (enParameterType)EnumParameterType.COMPENSATION_CAPACITOR:
                        channel = channel + (byte)(ModuleId * 2);
                        var commandCompensationCapacitor =
                            new SetAdjustOutputCapacitorValue(channel,
                                ParameterInfo.Value);
                        return new GenericCommandMacroActionToken<SetAdjustOutputCapacitorValue>(this,
                            commandCompensationCapacitor, macro);
                    case (enParameterType)EnumParameterType.TEMPERATURE_CORRECTION:
                        // Module id 0 maps to Module_1 and every other module id maps to Module_2.
                        if (ModuleId == 0)
                        {
                            var command = new SetTemperatureCorrection(ModuleIdentifier.Module_1, ParameterInfo.Value);
                            return new GenericCommandMacroActionToken<SetTemperatureCorrection>(this, command, macro);
                        }
                        else
                        {
                            var command = new SetTemperatureCorrection(ModuleIdentifier.Module_2, ParameterInfo.Value);
                            return new GenericCommandMacroActionToken<SetTemperatureCorrection>(this, command, macro);
                        }
                    case (enParameterType)EnumParameterType.SOA_LIMITER_ENABLE:
                        // Convert.ToBoolean treats any nonzero value as enabled and zero as
                        // disabled.
                        var isEnable = Convert.ToBoolean(ParameterInfo.Value);
                        var commandEnable = new SetLitemodSoaEnable(isEnable);
                        return new GenericCommandMacroActionToken<SetLitemodSoaEnable>(this, commandEnable, macro);
                    // The SOA limiter settings are device-wide and take no channel or module.
                    case (enParameterType)EnumParameterType.ADVANCED_SNA_CLIP_SOA:
                        var commandClipLimiter = new SetLitemodSoaClipLimiter(ParameterInfo.Value);
                        return new GenericCommandMacroActionToken<SetLitemodSoaClipLimiter>(this, commandClipLimiter, macro);
                    case (enParameterType)EnumParameterType.ADVANCED_SNA_IMAX_SOA:
                        var commandCurrentLimiter = new SetLitemodSoaCurrentLimiter(ParameterInfo.Value);
                        return new GenericCommandMacroActionToken<SetLitemodSoaCurrentLimiter>(this, commandCurrentLimiter, macro);
                    case (enParameterType)EnumParameterType.ADVANCED_SNA_HFL_SOA:
                        var commandHiFreqLimiterTh = new SetLitemodSoaHiFreqLimiterTh(ParameterInfo.Value);
                        return new GenericCommandMacroActionToken<SetLitemodSoaHiFreqLimiterTh>(this, commandHiFreqLimiterTh, macro);
                    case (enParameterType)EnumParameterType.ADVANCED_SNA_TEMP_MAX_SOA:
                        var commandTempLimiterMax = new SetLitemodSoaTempLimiterMax(ParameterInfo.Value);
                        return new GenericCommandMacroActionToken<SetLitemodSoaTempLimiterMax>(this, commandTempLimiterMax, macro);
                    case (enParameterType)EnumParameterType.ADVANCED_SNA_TEMP_LIM_SOA:
                        var commandTempLimiterLimit = new SetLitemodSoaTempLimiterLimit(ParameterInfo.Value);
                        return new GenericCommandMacroActionToken<SetLitemodSoaTempLimiterLimit>(this, commandTempLimiterLimit, macro);
                    default:
                        // An unhandled parameter type produces no token at all, so the caller
                        // receives null.
                        return null;
                }
            }
        }
    }
}
