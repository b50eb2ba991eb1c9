/*
 * Runs a device command step: after the base step, it casts the macro's target to RemoteEntity and
 * executes the stored command on it.
 */
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;

namespace ArmoniaProManager.Plugin.DSPInit.Actions
{
    public class GenericCommandMacroActionToken<T> : CommandMacroActionToken<T> where T : Command
    {
        public GenericCommandMacroActionToken(DeviceMacroAction action, T command, Macro macro) : base(action, macro)
        {
            m_command = command;
        }

        protected override void ExecuteCommand(MacroActionArgs actionArgs)
        {
            base.ExecuteCommand(actionArgs);
            var remote = (RemoteEntity)actionArgs.Target;

            remote.Execute(m_command);
        }
    }
}
