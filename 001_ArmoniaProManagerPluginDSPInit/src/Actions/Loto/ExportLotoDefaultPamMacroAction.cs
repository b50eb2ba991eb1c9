/*
 * Carries a model id suffix, the per-output configurations and a global sensitivity for a Loto PAM
 * export. It does no work itself and passes all three unchanged to the export token it creates,
 * with 0 given to the base as module id.
 */
using PowersoftSDK.ArmoniaProMan.Common.Model;
using System.Collections.Generic;

using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.Macroing;

namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
    public class ExportLotoDefaultPamMacroAction : DeviceMacroAction
    {
        /// <summary>
        /// Suffix the token appends to the device's ModelId to find the custom model and to name
        /// its preset folder.
        /// </summary>
        private string m_uniqueId;

        private List<OutConfigurationDetailed> m_outConfigurationsDetaileds;

        private double m_globalSensitivity;

        public ExportLotoDefaultPamMacroAction(DeviceViewModel device, string uniqueId, List<OutConfigurationDetailed> outConfigurationsDetaileds, double globalSensitivity) : base(device, 0)
        {
            m_Description = m_Name = "Export Armonia+'s Loto pam";
            this.m_outConfigurationsDetaileds = outConfigurationsDetaileds;
            m_globalSensitivity = globalSensitivity;
            m_uniqueId = uniqueId;
        }

        public override MacroActionToken CreateToken(Macro macro)
        {
            return new ExportLotoDefaultPamMacroActionToken(this, macro, m_uniqueId, m_outConfigurationsDetaileds, m_globalSensitivity);
        }
    }
}
