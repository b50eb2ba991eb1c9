/*
 * Checks the update feed address that ProManFeedManager picks for each VersionType, and where it
 * keeps the skipped-version file. The constructor registers the app info with IoC through
 * ProgramSupport.Services so that the feed manager can find it. Dispose sets the static version
 * type back to Release.
 */
using System;
using System.IO;
using Armonia.Framework;
using ArmoniaProManager.Framework;
using PowersoftSDK.Versioning;
using Xunit;

namespace ArmoniaProManager.Tests.Program
{
    public class AutoUpdateFeedTests : IDisposable
    {
        readonly ProManagerAppInfo m_info = new ProManagerAppInfo();

        public AutoUpdateFeedTests() => ProgramSupport.Services(m_info);

        public void Dispose() => VersionHandler.Type = VersionType.Release;

        [Theory]
        [InlineData(VersionType.Alpha, "https://download.vendor.example/Lab/promanager/ProManagerPlusAlphaFeed_{0}.xml")]
        [InlineData(VersionType.Ripple, "https://download.vendor.example/Lab/promanager/ProManagerPlusBetaFeed_1_{0}.xml")]
        [InlineData(VersionType.RC, "https://download.vendor.example/RCBuild/ProManager/ProManagerPlusRcFeed_1.0_{0}.xml")]
        [InlineData(VersionType.Release, "https://www.vendor.example/0/promanagerupdate/ProManagerPlusFeed_{0}.xml")]
        public void TheUpdateFeedFollowsTheVersionType(VersionType type, string feed)
        {
            VersionHandler.Type = type;

            // Each feed template has a {0} slot filled with x64 or x86 from the bitness of the
            // running process, so the expected address differs between 32-bit and 64-bit runs.
            Assert.Equal(string.Format(feed, Environment.Is64BitProcess ? "x64" : "x86"), new ProManFeedManager().GetFeedUrl());
        }

        [Fact]
        public void TheSkippedVersionIsKeptInTheAppDataFolder() =>
            Assert.Equal(Path.Combine(m_info.AppDataDirectory, "skipVersion.txt"), ProgramSupport.Call(new ProManFeedManager(), "GetLastSkippedVersionFile"));
    }
}
