/*
 * Macro action that sets the device's model name, taking the name from the settings data it was
 * given.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Flexa
{
    public class SetFlexaDefaultNameMacroAction : DeviceMacroAction
    {
        private readonly TTMModelData m_settingsData;

        public SetFlexaDefaultNameMacroAction(DeviceViewModel device, TTMModelData settingsData)
            : base(device, 0, null, null)
        {
            m_Description = m_Name = "Set Model Name";
            m_settingsData = settingsData;
        }

        public override MacroActionToken CreateToken(Macro macro)
        {
            // The name string is captured when the token is created, so later reassignment of
            // settingsData.Name does not reach an existing token.
            return new SetDefaultNameMacroActionToken(this, macro, m_settingsData.Name);
        }
    }
}
