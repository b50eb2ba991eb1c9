/*
 * Runtime token for SetSlotLockingMacroAction. The constructor copies the module id, password and
 * slot locking value from the action, and ExecuteCommand sends a SetSlotLockingCommand to the
 * macro's target remote entity.
 */
using PowersoftSDK.Audio.Common.Adau.Commands;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;
using System;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetPreset
{
    public class SetSlotLockingMacroActionToken : CommandMacroActionToken<SetSlotLockingCommand>
    {
        public UInt32 ModuleId { get; private set; }
        public String LockingPassword { get; private set; }
        public UInt16 SlotLocking { get; private set; }
        public SetSlotLockingMacroActionToken(DeviceMacroAction action, Macro macro)
            : base(action, macro)
        {
            // Requires the action to be a SetSlotLockingMacroAction, as its CreateToken provides.
            // The values are read once here and reused on each execution.
            SetSlotLockingMacroAction setSlotLockingAction = action as SetSlotLockingMacroAction;
            ModuleId = setSlotLockingAction.ModuleId;
            SlotLocking = setSlotLockingAction.SlotLocking;
            LockingPassword = setSlotLockingAction.LockingPassword;

        }

        protected override void ExecuteCommand(MacroActionArgs actionArgs)
        {
            base.ExecuteCommand(actionArgs);
            RemoteEntity entity = actionArgs.Target as RemoteEntity;
            m_command = new SetSlotLockingCommand(LockingPassword, SlotLocking);
            entity.Execute(m_command);
        }
    }
}
