/*
 * Checks that ProManagerLogWriterManager writes general.log in the folder named by the
 * LogDirectory setting under the application data folder. The Error filter from GlobalLogFilter
 * holds back Information only when a p0w3r file is in that folder; without the file, Information
 * is written too. Each test uses a fresh GUID folder name so that runs never share a folder, and
 * Dispose deletes that folder and reloads the settings.
 */
using System;
using System.IO;
using ArmoniaProManager.Framework;
using ArmoniaProManager.Properties;
using PowersoftSDK.Diagnostics.Logging;
using Xunit;

namespace ArmoniaProManager.Tests.Program
{
    public class LoggingTests : IDisposable
    {
        readonly string m_name = "Log-" + Guid.NewGuid().ToString("N");
        string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Powersoft\\ProManagerPlus", m_name);

        public void Dispose()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            Settings.Default.Reload();
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void TheGeneralLogOfTheLogFolderGetsWhatTheFilterLetsThroughAndP0w3rTakesTheFilterFromTheSettings(bool p0w3r, bool informationWritten)
        {
            Settings.Default.LogDirectory = m_name;
            Settings.Default.GlobalLogFilter = (int)LogMessageFilter.Error;
            if (p0w3r) File.WriteAllText(Path.Combine(Directory.CreateDirectory(Folder).FullName, "p0w3r"), "");

            // The manager is created through Activator.CreateInstance with nonPublic set to true,
            // and only after the settings and the marker file are in place.
            var log = (ProManagerLogWriterManager)Activator.CreateInstance(typeof(ProManagerLogWriterManager), true);
            log.Write(LogMessageType.Information, "information");
            log.Write(LogMessageType.Error, "error");

            var text = File.ReadAllText(Path.Combine(Folder, "general.log"));
            Assert.Equal(Folder, log.LogDirectory);
            Assert.Contains("[Error] error", text);
            Assert.Equal(informationWritten, text.Contains("[Information] information"));
        }
    }
}
