/*
 * Macro action that stores a preset number and module id for a device and creates an
 * ActivatePresetMacroActionToken, which sends the activation command when the macro runs. Its name
 * and description are the fixed text "Activating preset", and a fault is reported as the
 * LoadingPreset step.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Enum;
using PowersoftSDK.Macroing;
using System;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetPreset
{
    public class ActivatePresetMacroAction : DeviceMacroAction
    {
        public Byte PresetNo { get; private set; }
        public ActivatePresetMacroAction(DeviceViewModel device, UInt32 moduleId, Byte presetNo,MacroActionIsSupportedByCallback isSupportedBy=null, MacroActionCanExecuteCallback canExecute=null)
            : base(device, moduleId, isSupportedBy, canExecute)
        {
            String basicMessage = "Activating preset";
            m_Name = basicMessage;
            m_Description = basicMessage;
            PresetNo = presetNo;
            m_FaultStep = FaultStep.LoadingPreset;
        }
        public override MacroActionToken CreateToken(Macro macro)
        {
            return new ActivatePresetMacroActionToken(this, macro);
        }
    }
}
