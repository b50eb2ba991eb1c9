/*
 * Sends all of the action's custom parameters for one module to the target remote entity as a
 * single SetCustomParameters command.
 */
using PowersoftSDK.Audio.Common.Adau;
using PowersoftSDK.Audio.Common.Adau.Commands;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetParameter
{
    public class SetParametersMacroActionToken : CommandMacroActionToken<SetCustomParameters>
    {
        public SetParametersMacroActionToken(DeviceMacroAction action, Macro macro) : base(action, macro)
        {
            var setParametersAction = action as SetParametersMacroAction;

            // Module id and the parameter set are taken from the action at token creation. The
            // same CustomParameters object is kept rather than a copy.
            ModuleId = setParametersAction.ModuleId;
            Parameters = setParametersAction.Parameters;
        }

        public uint ModuleId { get; private set; }
        public CustomParameters Parameters { get; private set; }

        protected override void ExecuteCommand(MacroActionArgs actionArgs)
        {
            base.ExecuteCommand(actionArgs);

            var remote = (RemoteEntity)actionArgs.Target;
            // The entire parameter set goes into one command, so the device receives it in a
            // single execute call.
            m_command = new SetCustomParameters(ModuleId, Parameters);
            remote.Execute(m_command);
        }
    }
}
