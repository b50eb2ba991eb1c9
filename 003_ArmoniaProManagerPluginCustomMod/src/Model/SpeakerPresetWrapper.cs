/*
 * Holds a speaker preset's file path, fixed at construction, with settable brand, family, model
 * and manufacturer text.
 */
using System.Runtime.CompilerServices;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Model
{
    public class SpeakerPresetWrapper
    {
        private string m_filePath;

        public string Brand { get; set; }
        public string FilePath { get { return this.m_filePath; } }
        public string Family { get; set; }
        public string Model { get; set; }
        public string Manufacturer { get; set; }

        /// <summary>
        /// The path is stored as given, null included, and FilePath offers no setter.
        /// </summary>
        public SpeakerPresetWrapper(string filePath)
        {
            this.m_filePath = filePath;
        }
    }
}
