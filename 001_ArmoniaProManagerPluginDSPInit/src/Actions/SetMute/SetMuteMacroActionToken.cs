/*
 * Sends a SetMuteCommand built from the action's module id and mute state to the target remote
 * entity when the step runs.
 */
using PowersoftSDK.Audio.Common.Adau.Commands;
using PowersoftSDK.Entities;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetMute
{
    public class SetMuteMacroActionToken : CommandMacroActionToken<SetMuteCommand>
    {
        private DspType m_dspType;

        /// <summary>
        /// Module id and mute state are copied from the action when the token is created, so later
        /// changes to the action do not affect this token.
        /// </summary>
        public SetMuteMacroActionToken(DeviceMacroAction action, Macro macro) : base(action, macro)
        {
            var setMuteAction = action as SetMuteMacroAction;

            ModuleId = setMuteAction.ModuleId;
            Status = setMuteAction.Status;
            m_dspType = action.Device.DspType;
        }

        public uint ModuleId { get; private set; }

        public bool Status { get; private set; }

        protected override void ExecuteCommand(MacroActionArgs actionArgs)
        {
            base.ExecuteCommand(actionArgs);
            var remote = (RemoteEntity)actionArgs.Target;

            // The command is built only at execution and stored in m_command before it is sent.
            m_command = new SetMuteCommand(ModuleId, Status);
            remote.Execute(m_command);
        }
    }
}
