/*
 * Exposes one shared localization source, built once from this assembly's name and
 * "LocalizationTable", for the program's texts.
 */
using PowersoftSDK.Globalization;

namespace ArmoniaProManager.Localization
{
    public static class Helper
    {
        private static readonly LocalizationSource m_LocalizationSource = new LocalizationSource(typeof(Helper).Assembly.GetName().Name, "LocalizationTable");

        public static LocalizationSource LocalizationSource
        {
            get { return m_LocalizationSource; }
        }
    }
}
