/*
 * Macro action that registers a custom device model for one device. The constructor reads the
 * analog source count and AES3 support from the unique id. It stores them with the base model and
 * category. CreateToken passes all of them to a GenerateCustomModelMacroActionToken, which does
 * the work when the macro runs.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Macroing;
using PowersoftSDK.ArmoniaProMan.Common;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class GenerateCustomModelMacroAction : DeviceMacroAction
    {
        #region Fields

        private readonly string m_basedOn;

        private readonly string m_category;

        private readonly int m_analogSources;

        private readonly string m_uniqueId;

        private readonly bool m_hasAES3;

        #endregion

        #region Constructors

        public GenerateCustomModelMacroAction(DeviceViewModel device, string uniqueId, string basedOn, string category = "LotoPx Series") : base(device, 0, null, null)
        {
            m_Description = m_Name = "Generate Armonia+ Model";
            m_basedOn = basedOn;
            m_category = category;
            m_uniqueId = uniqueId;
            // The configuration must hold "AnalogSourceCount" as an int and "HasAES3" as a bool,
            // or the casts below throw and construction fails.
            var configuration = Utils.ParseLotoConfiguration(uniqueId);
            m_analogSources = (int)configuration["AnalogSourceCount"];
            m_hasAES3 = (bool) configuration["HasAES3"];
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Each token gets the values captured at construction, so every run of the macro builds
        /// the same model.
        /// </summary>
        public override MacroActionToken CreateToken(Macro macro)
        {
            return new GenerateCustomModelMacroActionToken(this, macro, m_basedOn, m_category, m_uniqueId, m_analogSources, m_hasAES3);
        }
        #endregion
    }
}
