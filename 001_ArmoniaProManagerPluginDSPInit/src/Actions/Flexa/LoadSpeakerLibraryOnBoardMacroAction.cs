/*
 * Macro action for the speaker-library step. It stores only the device and labels, and hands the
 * device to a LoadSpeakerLibraryOnBoardMacroActionToken that does the work.
 */
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Flexa
{
    public class LoadSpeakerLibraryOnBoardMacroAction : DeviceMacroAction
    {
        private readonly TTMModelData m_settingsData;

        public LoadSpeakerLibraryOnBoardMacroAction(DeviceViewModel device, TTMModelData settingsData)
            : base(device, 0, null, null)
        {
            m_Description = m_Name = "Load Speaker Library";
            m_settingsData = settingsData;
        }

        #region Methods

        public override MacroActionToken CreateToken(Macro macro)
        {
            // Each call builds a new token, so every macro run keeps its own SSH result flag.
            return new LoadSpeakerLibraryOnBoardMacroActionToken(this, macro);
        }

        #endregion Methods
    }
}
