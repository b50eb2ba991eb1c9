/*
 * Runtime token for ActivatePresetMacroAction. The constructor copies the module id and preset
 * number from the action, and ExecuteCommand builds a SetActivePresetCommand from them and runs it
 * on the macro's target remote entity.
 */
using PowersoftSDK.Audio.Common.Adau.Commands;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;
using System;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetPreset
{
    public class ActivatePresetMacroActionToken : CommandMacroActionToken<SetActivePresetCommand>
    {
        public UInt32 ModuleId { get; private set; }
        public Byte PresetNo { get; private set; }
        public ActivatePresetMacroActionToken(DeviceMacroAction action, Macro macro)
            : base(action, macro)
        {
            // The values are copied from the action once, here, so every execution sends the
            // preset number the action held when the token was created.
            ActivatePresetMacroAction activatePresetAction = action as ActivatePresetMacroAction;
            ModuleId = activatePresetAction.ModuleId;
            PresetNo = activatePresetAction.PresetNo;
            
        }

        protected override void ExecuteCommand(MacroActionArgs actionArgs)
        {
            base.ExecuteCommand(actionArgs);
            RemoteEntity entity = actionArgs.Target as RemoteEntity;
            m_command = new SetActivePresetCommand(ModuleId, PresetNo);
            entity.Execute(m_command);
        }
    }
}
