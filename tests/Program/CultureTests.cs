/*
 * Checks that CultureHost takes its culture from the Culture setting when a translation folder for
 * it exists beside the program, falls back to en-GB otherwise, and writes the chosen culture back
 * to the setting. A second test reads one program text through LocalizationService. Dispose
 * removes the fr-FR folder and reloads the settings to drop the test's changes.
 */
using System;
using System.IO;
using ArmoniaProManager.Framework;
using ArmoniaProManager.Localization;
using ArmoniaProManager.Properties;
using PowersoftSDK.Globalization;
using Xunit;

namespace ArmoniaProManager.Tests.Program
{
    public class CultureTests : IDisposable
    {
        readonly string m_translations = Path.Combine(Path.GetDirectoryName(typeof(CultureHost).Assembly.Location), "fr-FR");

        public void Dispose()
        {
            if (Directory.Exists(m_translations)) Directory.Delete(m_translations, true);
            Settings.Default.Reload();
        }

        [Theory]
        [InlineData("fr-FR", "fr-FR")]
        [InlineData("it-IT", "en-GB")]
        public void TheCultureComesFromTheSettingsAndFallsBackToEnglishWhenThereIsNoTranslationForIt(string setting, string culture)
        {
            // An empty resources file in the fr-FR folder is enough for that culture to count as
            // translated. it-IT has no such folder, so it falls back to en-GB.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(m_translations).FullName, "ArmoniaProManager.resources.dll"), "");
            Settings.Default.Culture = setting;

            // CultureHost is created through Activator.CreateInstance with nonPublic set to true,
            // which also reaches a constructor that is not public.
            var host = (CultureHost)Activator.CreateInstance(typeof(CultureHost), true);

            Assert.Equal((culture, culture), (host.Culture.Name, Settings.Default.Culture));
        }

        [Fact]
        public void TheLocalizationServiceReadsTheProgramTexts() =>
            Assert.Equal("Exit the application?", new LocalizationService().GetResource<string>(new TextKey(Helper.LocalizationSource, TextKeys.ExitQuestion)));
    }
}
