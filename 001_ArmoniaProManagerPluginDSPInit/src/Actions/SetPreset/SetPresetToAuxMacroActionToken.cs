/*
 * Runtime token for SetPresetLoadMacroAction. It copies the module id, preset number and preset
 * bytes from the action and sends a SetPresetLoadCommand to the target remote entity. It reports
 * success only when the command says its CRC was verified.
 */
using PowersoftSDK.Audio.Common.Adau.Commands;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;
using System;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetPreset
{
    public class SetPresetToAuxMacroActionToken : CommandMacroActionToken<SetPresetLoadCommand>
    {
        public UInt32 ModuleId { get; private set; }
        public Byte[] PresetData { get; private set; }
        public Byte PresetNo { get; private set; }

        public SetPresetToAuxMacroActionToken(DeviceMacroAction action, Macro macro) : base(action, macro)
        {
            SetPresetLoadMacroAction setPresetLoadAction = action as SetPresetLoadMacroAction;
            ModuleId = setPresetLoadAction.ModuleId;
            PresetData = setPresetLoadAction.PresetData;
            PresetNo = setPresetLoadAction.PresetNo;
        }

        protected override void ExecuteCommand(MacroActionArgs actionArgs)
        {
            base.ExecuteCommand(actionArgs);
            RemoteEntity entity = actionArgs.Target as RemoteEntity;
            m_command = new SetPresetLoadCommand(ModuleId, PresetNo, PresetData,true,true,false,true);
            entity.Execute(m_command);
        }
        /// <summary>
        /// A completed command whose CrcVerified flag is false is turned into a failure, so the
        /// load counts as done only when that check passed.
        /// </summary>
        protected override void SignalSuccess(Object result)
        {
            if(!m_command.CrcVerified)
            {
                SignalFailure();
                return;
            }
            base.SignalSuccess(result);
        }

    }
}
