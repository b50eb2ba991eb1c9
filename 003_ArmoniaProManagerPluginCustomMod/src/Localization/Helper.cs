/*
 * Builds a single LocalizationSource in the static constructor, keyed by this assembly's name and
 * the LocalizationTable table, and shares it for resource lookups such as the file-dialog strings.
 */
using System.Reflection;
using PowersoftSDK.Globalization;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Localization
{
    public static class Helper
    {
        private static readonly LocalizationSource m_LocalizationSource;
        public static LocalizationSource LocalizationSource
        {
            get { return m_LocalizationSource; }
        }

        static Helper()
        {
            m_LocalizationSource = new LocalizationSource(typeof(Helper).Assembly.GetName().Name, "LocalizationTable");
        }
    }
}
