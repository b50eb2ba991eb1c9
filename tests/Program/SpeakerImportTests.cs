/*
 * Checks that creating a Host registers an import handler for .spk2 files on
 * FileTypeManager.Default. A file with values imports as a SpeakerConfiguration whose Name can be
 * read back. An empty file is refused and yields no SpeakerConfiguration. Each instance uses its
 * own temporary file, which Dispose deletes.
 */
using System;
using System.IO;
using ArmoniaProManager.Framework;
using ArmoniaProManager.Model;
using FileTypeManager = PowersoftSDK.IO.FileTypeManager;
using PowersoftSDK.SpeakerPreset;
using Xunit;

namespace ArmoniaProManager.Tests.Program
{
    public class SpeakerImportTests : IDisposable
    {
        readonly string m_file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".spk2");

        public void Dispose() => File.Delete(m_file);

        [Theory]
        [InlineData("Name = Top 12\nWays = 2", true)]
        [InlineData("", false)]
        public void ASpk2FileIsImportedThroughTheHandlerTheHostRegistersAndOneWithoutValuesIsRefused(string content, bool imported)
        {
            // The Host is created only for the handler it registers; the instance itself isn't
            // used.
            new Host(new ProManagerAppInfo(), FileTypeManager.Default);
            File.WriteAllText(m_file, content);

            Assert.Equal(imported, FileTypeManager.Default.TryImport(m_file, typeof(SpeakerConfiguration), out var data));
            // "Name = Top 12" gives Values["Name"] equal to "Top 12".
            Assert.Equal(imported ? "Top 12" : null, (data as SpeakerConfiguration)?.Values["Name"]);
        }
    }
}
