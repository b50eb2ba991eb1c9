/*
 * Macro action that labels the PAM loading step and creates a new
 * LoadPamIntoDeviceMacroActionToken for each run. The device, reached through the action, is the
 * only input the token uses.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class LoadPamIntoDeviceMacroAction : DeviceMacroAction
    {
        private string m_uniqueId;

        public LoadPamIntoDeviceMacroAction(DeviceViewModel device)
            : base(device, 0, null, null)
        {
            m_Description = m_Name = "Load pam into device";
        }

        #region Methods

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new LoadPamIntoDeviceMacroActionToken(this, macro);
        }

        #endregion Methods
    }
}
