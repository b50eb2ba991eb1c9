/*
 * Checks how a started host picks its communication links. The selected NIC and COM port are saved
 * to the settings and the links rebuilt on them, and pausing then restarting communication closes
 * and reopens the same links. The audio system takes its delays and limits from the settings, with
 * minimums applied. The constructor sets COM7 as the serial port before each test, and Dispose
 * stops the remote controller and resets the settings.
 */
using System;
using System.Linq;
using ArmoniaProManager.Model;
using ArmoniaProManager.Properties;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Network.Abstraction;
using Xunit;

namespace ArmoniaProManager.Tests.Program
{
    public class NetworkSelectionTests : IDisposable
    {
        public NetworkSelectionTests() => Settings.Default.SerialPort = "COM7";

        public void Dispose()
        {
            ProgramSupport.StopRemoteController();
            Settings.Default.Reset();
        }

        /// <summary>
        /// Link UniqueIds are sorted so that tests compare the set of links whatever the dictionary
        /// order.
        /// </summary>
        static string[] Links(Host host) => host.AudioSystem.CommunicationManager.LinkManagers.Values.Select(link => link.UniqueId).OrderBy(id => id).ToArray();

        [Fact]
        public void TheChosenNicAndComPortAreSavedAndTheLinksRebuiltOnThem()
        {
            var host = ProgramSupport.StartHost();

            // A NIC name that matches no adapter leaves only the serial link, COM7 from the
            // constructor. Switching the COM port to COM9 then rebuilds that link as the only one.
            host.SetSelectedNIC(new NICDetails("no-such-nic", "", "", NICState.Inactive, NICType.undefined));
            Assert.Equal(new[] { "COM7" }, Links(host));
            host.SetSelectedCOM(new NICDetails("COM9", "", "", NICState.Inactive, NICType.undefined));
            Assert.Equal(new[] { "COM9" }, Links(host));

            // Reload reads the persisted settings back, which shows that both choices were saved
            // and not only held in memory.
            Settings.Default.Reload();
            Assert.Equal(("no-such-nic", "COM9"), (Settings.Default.SelectedNIC, Settings.Default.SerialPort));
        }

        [Fact]
        public void PausingClosesEveryLinkAndStartingOpensThemAgain()
        {
            var host = ProgramSupport.StartHost();
            // The links before pausing are kept so that the restart can be compared against them.
            var links = Links(host);

            host.PauseCommunication();
            Assert.Empty(Links(host));
            host.StartCommunication();

            Assert.Equal(links, Links(host));
            Assert.All(host.AudioSystem.CommunicationManager.LinkManagers.Values, link => Assert.True(link.IsStarted));
        }

        /// <summary>
        /// In the second row, negative delays become zero, 1 priority is raised to 3 and a
        /// threshold of 10 is raised to 500. The first row's values are above those floors and pass
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData("00:00:01", "00:00:00.05", 4, 800, "00:00:01", "00:00:00.05", 4, 800)]
        [InlineData("-00:00:01", "-00:00:02", 1, 10, "00:00:00", "00:00:00", 3, 500)]
        public void TheAudioSystemTakesItsDelaysAndLimitsFromTheSettingsWithTheirMinimums(string probe, string invoke, int priorities, int threshold,
            string expectedProbe, string expectedInvoke, int expectedPriorities, int expectedThreshold)
        {
            Settings.Default.MinProbeDelay = TimeSpan.Parse(probe);
            Settings.Default.MinInvokeDelay = TimeSpan.Parse(invoke);
            Settings.Default.PrioritiesCount = priorities;
            Settings.Default.UnhandledThreshold = threshold;

            var audio = ProgramSupport.StartHost().AudioSystem;

            Assert.Equal((TimeSpan.Parse(expectedProbe), TimeSpan.Parse(expectedInvoke), expectedPriorities, expectedThreshold),
                (audio.MinProbeDelay, audio.MinInvokeDelay, audio.PrioritiesCount, audio.UnhandledThreshold));
        }
    }
}
