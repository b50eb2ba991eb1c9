/*
 * A macro action that loads a display splash for a device. It keeps the TTM settings data and
 * passes it, together with itself and the macro, to each token it creates.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.TTM
{
    public class LoadTTMSplashMacroAction : DeviceMacroAction
    {
        private readonly TTMModelData m_settingsData;

        public LoadTTMSplashMacroAction(DeviceViewModel device, TTMModelData settingsData)
            : base(device, 0, null, null)
        {
            m_Description = m_Name = "Load display's splash";
            m_settingsData = settingsData;
        }

        #region Methods

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new LoadTTMSplashMacroActionToken(this, macro, m_settingsData);
        }

        #endregion Methods
    }
}
