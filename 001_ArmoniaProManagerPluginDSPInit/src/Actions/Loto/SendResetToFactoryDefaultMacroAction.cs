/*
 * Macro action that runs touch /tmp/factory-reset over SSH. The command only creates or updates
 * that file, and the step succeeds once the send is reported successful.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class SendResetToFactoryDefaultMacroAction : DeviceMacroAction
    {
        public SendResetToFactoryDefaultMacroAction(DeviceViewModel device)
            : base(device, 0, null, null)
        {
            m_Description = m_Name = "Reset to factory default";
        }

        #region Methods

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new SendSSHCommandMacroActionToken(this, macro, "touch /tmp/factory-reset");
        }

        #endregion Methods
    }
}
