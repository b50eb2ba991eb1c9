/*
 * Macro action that reboots the device by sending /sbin/shutdown -r now over SSH. It succeeds when
 * the send is reported successful, not when the device comes back.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class RebootDeviceMacroAction : DeviceMacroAction
    {
        public RebootDeviceMacroAction(DeviceViewModel device)
            : base(device, 0, null, null)
        {
            m_Description = m_Name = "Reboot device";
        }

        #region Methods

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new SendSSHCommandMacroActionToken(this, macro, "/sbin/shutdown -r now");
        }

        #endregion Methods
    }
}
