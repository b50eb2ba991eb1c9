/*
 * Macro action for loading the display splash image. It stores the model settings and passes them,
 * with the device, to a LoadLotoSplashMacroActionToken.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class LoadLotoSplashMacroAction : DeviceMacroAction
    {
        private readonly LotoModelData m_settingsData;

        public LoadLotoSplashMacroAction(DeviceViewModel device, LotoModelData settingsData)
            : base(device, 0, null, null)
        {
            m_Description = m_Name = "Load display's splash";
            m_settingsData = settingsData;
        }

        #region Methods

        public override MacroActionToken CreateToken(Macro macro)
        {
            // The settings object is shared with the token, which reads the UniqueId and splash
            // name only when it runs.
            return new LoadLotoSplashMacroActionToken(this, macro, m_settingsData);
        }

        #endregion Methods
    }
}
