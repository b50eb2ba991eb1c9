/*
 * Macro action that writes the ASPK library version number into the device's aspk_version file
 * with an SSH echo command.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class SetASPKLibraryVersionMacroAction : DeviceMacroAction
    {
        private readonly uint m_version;

        public SetASPKLibraryVersionMacroAction(DeviceViewModel device, uint version)
            : base(device, 0, null, null)
        {
            m_Description = m_Name = "Set library version";
            m_version = version;
        }

        #region Methods

        public override MacroActionToken CreateToken(Macro macro)
        {
            // The uint prints in decimal, so version 7 sends echo "7" >
            // /opt/device/static/aspk_version.
            return new SendSSHCommandMacroActionToken(this, macro, string.Format("echo \"{0}\" > /opt/device/static/aspk_version", m_version));
        }

        #endregion Methods
    }
}
