/*
 * Macro action that holds a locking password and a slot locking value for a device module, and
 * creates a SetSlotLockingMacroActionToken to send them.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Enum;
using PowersoftSDK.Macroing;
using System;
using ArmoniaProManager.Plugin.DSPInit.Actions.SetPreset;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetPreset
{
    public class SetSlotLockingMacroAction : DeviceMacroAction
    {
        public String LockingPassword { get; private set; }
        public UInt16 SlotLocking { get; private set; }
        public SetSlotLockingMacroAction(DeviceViewModel device, UInt32 moduleId, String lockingPassword, UInt16 slotLocking,MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null) : base(device, moduleId, isSupportedBy, canExecute)
        {
            // The label and fault step match the preset actions: the macro shows "Loading preset"
            // and reports LoadingPreset if this step fails.
            String basicMessage = "Loading preset";
            m_Name = basicMessage;
            m_Description = basicMessage;
            SlotLocking = slotLocking;
            LockingPassword = lockingPassword;
            m_FaultStep = FaultStep.LoadingPreset;
        }
        public override MacroActionToken CreateToken(Macro macro)
        {
            return new SetSlotLockingMacroActionToken(this, macro);
        }
    }
}
