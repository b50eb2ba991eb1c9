/*
 * Holds the settings for one DSP initialization as settable properties, with no logic of its own.
 */
using System.Collections.Generic;
using PowersoftSDK.ArmoniaProMan.Common.Model;

namespace ArmoniaProManager.Plugin.DSPInit.Context
{
    public class DSPInitSettings
    {
        public string ModelUniqueID { get; set; }
        public string ModelName { get; set; }
        public string Firmware { get; set; }
        public FirmwareInfo FirmwareInfo { get; set; }
        /// <summary>
        /// Nothing here stops SkipFirmwareUpdate and OnlyFirmwareUpdate from both being true; the
        /// code that reads them decides what that means.
        /// </summary>
        public bool SkipFirmwareUpdate { get; set; }
        public bool OnlyFirmwareUpdate { get; set; }
        public List<string> Modules { get; set; }
        public List<string> Presets { get; set; }
        public string DefaultPam { get; set; }
        public bool HasAES3 { get; set; }
        public bool IsUserInteractionDisplay { get; set; }
        public double GlobalSensitivity { get; set; }
        public List<int> LotoModules { get; set; }
        public List<double> Gains { get; set; }
        public List<double> Compensations { get; set; }
        public List<OutConfigurationDetailed> OutConfigurationsDetailed { get; set; }

        public DSPInitSettings()
        {
            // Every list starts empty rather than null, so callers can add to or enumerate it
            // without a null check, unless a setter later replaces it with null.
            Modules = new List<string>();
            Presets = new List<string>();
            LotoModules = new List<int>();
            Gains = new List<double>();
            Compensations = new List<double>();
            OutConfigurationsDetailed = new List<OutConfigurationDetailed>();
        }
    }
}
