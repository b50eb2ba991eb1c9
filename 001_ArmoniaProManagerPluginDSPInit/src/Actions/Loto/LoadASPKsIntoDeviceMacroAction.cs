/*
 * Macro action that keeps a device and its model settings data. It creates a
 * LoadASPKsIntoDeviceMacroActionToken that carries out the load into the device when the macro
 * runs.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class LoadASPKsIntoDeviceMacroAction : DeviceMacroAction
    {
        #region Fields
        private readonly LotoModelData m_settingsData;
        #endregion

        #region Constructors

        public LoadASPKsIntoDeviceMacroAction(DeviceViewModel device, LotoModelData settingsData) : base(device, 0, null, null)
        {
            m_Description = m_Name = "Load PSPKs into device";
            m_settingsData = settingsData;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Every token gets the same settings data object that was given to the constructor.
        /// </summary>
        public override MacroActionToken CreateToken(Macro macro)
        {
            return new LoadASPKsIntoDeviceMacroActionToken(this, macro, m_settingsData);
        }
        #endregion
    }
}
