/*
 * Macro action that runs the device's remove_model.sh script over SSH with its error output
 * discarded. Success follows only what SendCommand reports.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class ResetModelMacroAction : DeviceMacroAction
    {
        public ResetModelMacroAction(DeviceViewModel device)
            : base(device, 0, null, null)
        {
            m_Description = m_Name = "Reset Model";
        }

        #region Methods

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new SendSSHCommandMacroActionToken(this, macro, "/opt/device/bin/remove_model.sh 2>/dev/null");
        }

        #endregion Methods
    }
}
