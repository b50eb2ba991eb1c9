/*
 * Checks that the device answers over SSH by sending an ls command through the generic SSH command
 * token, so the action's outcome is that command's outcome.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class ConnectToDeviceMacroAction : DeviceMacroAction
    {
        public ConnectToDeviceMacroAction(DeviceViewModel device) : base(device, 0)
        {
            m_Description = m_Name = "Try to connect to device";
        }

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new SendSSHCommandMacroActionToken(this, macro, "ls");
        }
    }
}
