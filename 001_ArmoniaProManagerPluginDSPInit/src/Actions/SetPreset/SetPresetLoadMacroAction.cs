/*
 * Macro action that carries raw preset bytes, a target preset number and a module id for a device.
 * Its label includes the preset name, and a fault is reported as the LoadingPreset step.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Enum;
using PowersoftSDK.Macroing;
using System;
using ArmoniaProManager.Plugin.DSPInit.Actions.SetPreset;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetPreset
{
    public class SetPresetLoadMacroAction : DeviceMacroAction
    {
        public Byte[] PresetData { get; private set; }
        public Byte PresetNo { get; private set; }
        public SetPresetLoadMacroAction(DeviceViewModel device, UInt32 moduleId, Byte presetNo, Byte[] presetData, String presetName,MacroActionIsSupportedByCallback isSupportedBy=null, MacroActionCanExecuteCallback canExecute=null)
            : base(device, moduleId, isSupportedBy, canExecute)
        {
            String basicMessage = $"Loading preset {presetName}";
            m_Name = basicMessage;
            m_Description = basicMessage;
            PresetData = presetData;
            PresetNo = presetNo;
            m_FaultStep = FaultStep.LoadingPreset;
        }
        public override MacroActionToken CreateToken(Macro macro)
        {
            // The token created is SetPresetToAuxMacroActionToken, which reads ModuleId, PresetNo
            // and PresetData back from this action.
            return new SetPresetToAuxMacroActionToken(this, macro);
        }
    }
}
