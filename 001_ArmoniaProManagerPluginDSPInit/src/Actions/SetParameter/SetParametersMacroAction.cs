/*
 * Describes a step that writes a whole set of custom parameters to one module of a device in a
 * single command.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Audio.Common.Adau;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.SetParameter
{
    public class SetParametersMacroAction : DeviceMacroAction
    {
        /// <summary>
        /// The token reads this public field once, when it is created.
        /// </summary>
        public CustomParameters Parameters;

        public SetParametersMacroAction(DeviceViewModel device, uint moduleId, CustomParameters parameters, MacroActionIsSupportedByCallback isSupportedBy = null, MacroActionCanExecuteCallback canExecute = null) : base(device, moduleId, isSupportedBy, canExecute)
        {
            var name = "Settings parameters";
            m_Name = name;
            m_Description = name;

            Parameters = parameters;
        }

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new SetParametersMacroActionToken(this, macro);
        }
    }
}
