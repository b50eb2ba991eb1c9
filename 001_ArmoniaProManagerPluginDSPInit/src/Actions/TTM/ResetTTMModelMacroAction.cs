/*
 * Macro action for module 0 that, when run, deletes every file in /opt/device/data/oemfiles on the
 * device through a single SSH command token.
 */
using ArmoniaProManager.Plugin.DSPInit.Actions.Loto;
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.TTM
{
    public class ResetTTMModelMacroAction : DeviceMacroAction
    {
        public ResetTTMModelMacroAction(DeviceViewModel device) : base(device, 0)
        {
            m_Description = m_Name = "Reset Model";
        }
        public override MacroActionToken CreateToken(Macro macro)
        {
            return new SendSSHCommandMacroActionToken(this, macro, $"rm -f /opt/device/data/oemfiles/*");
        }
    }
}
