/*
 * Describes a step that mutes or unmutes one module of a device, storing the requested state for
 * SetMuteMacroActionToken.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Macroing;


namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetMute
{
    public class SetMuteMacroAction : DeviceMacroAction
    {
        public SetMuteMacroAction(DeviceViewModel device, uint moduleId, bool status, MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null) 
            : base(device, moduleId, isSupportedBy, canExecute)
        {
            var name = $"Setting mute";
            m_Name = name;
            m_Description = name;
            // Status is the mute state that will be sent: true or false as given by the caller.
            Status = status;
        }

        public bool Status { get; private set; }

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new SetMuteMacroActionToken(this, macro);
        }
    }
}
