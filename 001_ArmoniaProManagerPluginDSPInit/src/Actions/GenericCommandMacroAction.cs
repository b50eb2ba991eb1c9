/*
 * A macro action that sends one fixed command of type T to its device; its name and description
 * are the same text. Each token copies MinSuccessIntervall and MaxRetries when it is created, so
 * later changes reach only tokens made after them.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Network;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions
{
    public class GenericCommandMacroAction<T> : DeviceMacroAction where T : Command
    {
        public GenericCommandMacroAction(DeviceViewModel device, T command, string description, MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null)
            : base(device, 0, isSupportedBy, canExecute)
        {
            m_Name = description;
            m_Description = description;
            Command = command;
        }

        public T Command { get; private set; }

        public int MinSuccessIntervall { get; set; }

        public int MaxRetries { get; set; }

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new GenericCommandMacroActionToken<T>(this, Command, macro) { MinCompletionInterval = MinSuccessIntervall, MaxRetry = MaxRetries };
        }
    }
}
