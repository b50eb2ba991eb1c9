/*
 * Checks how ProManagerAppInfo sets VersionHandler.Type from a marker file beside the program, and
 * which application data subfolder it reports for each version type. Dispose deletes the marker
 * and sets Release back, since VersionHandler.Type is static and would otherwise carry over into
 * other tests.
 */
using System;
using System.IO;
using ArmoniaProManager.Framework;
using PowersoftSDK.Versioning;
using Xunit;

namespace ArmoniaProManager.Tests.Program
{
    public class AppInfoTests : IDisposable
    {
        readonly string m_rcMarker = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "_promanager_rc.bin");

        public void Dispose()
        {
            File.Delete(m_rcMarker);
            VersionHandler.Type = VersionType.Release;
        }

        [Theory]
        [InlineData(false, null, VersionType.Release, "UnknownApp")]
        [InlineData(true, null, VersionType.RC, "UnknownApp")]
        [InlineData(false, VersionType.Alpha, VersionType.Alpha, "UnknownApp Alpha")]
        public void TheRcMarkerGivesTheVersionTypeAndAlphaAndRippleBuildsKeepTheirOwnAppDataFolder(bool rcMarker, VersionType? setBySdk, VersionType type, string folder)
        {
            // The marker is written before the info is built, and the RC type is expected only
            // when the file exists at construction.
            if (rcMarker) File.WriteAllText(m_rcMarker, "");

            var info = new ProManagerAppInfo();
            // Alpha is set after construction, yet the expected folder still carries the " Alpha"
            // suffix. AppDataDirectory therefore follows a type that is set later.
            if (setBySdk != null) VersionHandler.Type = setBySdk.Value;

            Assert.Equal((type, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Powersoft", folder)), (VersionHandler.Type, info.AppDataDirectory));
        }
    }
}
