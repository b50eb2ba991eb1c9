/*
 * Tests of the DSP-init discovery step: how a DiscoveryManager turns announced amplifiers into
 * devices, how it takes model messages, how the RemoteEntities pane hands on its selection, and
 * how a device reports an identify answer. Each test builds its own DspInitSupport with a using
 * declaration, so the fixture is disposed when the test ends. Outcomes that arrive after a call
 * returns are awaited through DspInitSupport.WaitFor. The message test calls the manager's handler
 * by name through Program.ProgramSupport.Call instead of sending a real message.
 */
using System.Linq;
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Device;
using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using Caliburn.Micro;
using PowersoftSDK.Entities;
using PowersoftSDK.Network;
using PowersoftSDK.Network.EventArguments;
using PowersoftSDK.Network.Messages;
using Xunit;

namespace ArmoniaProManager.Tests.DspInit
{
    public class DiscoveryTests
    {
        [Fact]
        public void AnnouncedAmplifiersBecomeDevicesBehindTheLicenceCheck()
        {
            using var support = new DspInitSupport();
            var kept = support.Amplifier(DspType.LOTO, "DLPX_ND", "|LOTO|ACME_loto|000042");
            var dropped = support.Amplifier(DspType.FLEXA, "FLEXA", "|FLEXA|ACME_flexa|000043");
            var discovery = new DiscoveryManager(null, support);
            var told = 0;
            // The handler adds 1 only for VisibleDevices notifications, so changes to other
            // properties never move the count.
            discovery.PropertyChanged += (s, e) => told += e.PropertyName == nameof(discovery.VisibleDevices) ? 1 : 0;

            discovery.Discovery().Wait();
            // The count is 4 for two amplifiers, so the dropped FLEXA amplifier is expected to
            // raise its two notifications as well.
            DspInitSupport.WaitFor(() => told == 4); // each amplifier found, then its answer read

            // Single throws unless exactly one device is left, so this line also checks that the
            // FLEXA amplifier was not added.
            var device = discovery.Devices.Single();
            // Assert.Same requires the very same instance in both lists.
            Assert.Same(device, discovery.VisibleDevices.Single());
            Assert.Equal(kept.UniqueId, device.UniqueId);
            Assert.Equal("LOTO", device.ModelName);
            Assert.DoesNotContain(support.AudioSystem.RemoteEntities, entity => entity.UniqueId == dropped.UniqueId);
        }

        // Besides the discovery answer, which alone tells of a Dante board, a TTM sends other messages that name its model.
        [Fact]
        public void AModelAwareMessageOtherThanTheDiscoveryAnswerLeavesTheDanteFlag()
        {
            using var support = new DspInitSupport();
            var discovery = new DiscoveryManager(null, support);
            // IsDante starts as true, so the test can see whether the message clears it.
            var device = new DeviceViewModel(new RemoteEntity { CommunicationId = "PS_0A1B2C" }) { IsDante = true };
            // Devices are assigned directly, so no discovery runs in this test.
            discovery.Devices = new BindableCollection<DeviceViewModel> { device };

            // The sender is null, and the message names only a model, TTM.
            Program.ProgramSupport.Call(discovery, "CommunicationManager_MessageReceived", null, new IncomingMessageReceivedEventArgs(null, device.Entity, new ModelMessage { DspModel = DspType.TTM }));

            // The model is expected to change to TTM while the Dante flag stays true.
            Assert.Equal((DspType.TTM, true), (device.DspType, device.IsDante));
            Assert.Same(device, discovery.VisibleDevices.Single());
        }

        /// <summary>
        /// The smallest message that names a model; VendorString is never set here, so it stays
        /// null.
        /// </summary>
        private sealed class ModelMessage : PowersoftSDK.Network.Message, IDSPModelAwareMessage
        {
            public DspType DspModel { get; set; }
            public string VendorString { get; set; }
        }

        [Fact]
        public void TheDeviceSelectedInTheListIsHandedOnWhenMovingNext()
        {
            using var support = new DspInitSupport();
            var device = support.Select(support.Amplifier(DspType.LOTO, "DLPX_ND"));
            var pane = new RemoteEntities(null, support);
            // The session is a shared static instance, so it is cleared first and a device left by
            // another test cannot make the last assertion pass.
            DSPInitContext.Instance.Session.SelectedDevice = null;

            pane.DiscoveryManagerControl.SelectedDevice = device;
            pane.OnMovingNext();

            Assert.True(pane.CanMoveNext);
            Assert.Same(device, DSPInitContext.Instance.Session.SelectedDevice);
        }

        [Fact]
        public void AnAmplifierThatAnswersIdentifyIsShownIdentified()
        {
            using var support = new DspInitSupport();
            var device = support.Select(support.Amplifier(DspType.FlexaUC6Amp, "FLEXA"));
            var identified = false;
            // With |= the flag stays true once the result has been seen, even if IdentifyResult
            // later changes back to false.
            device.PropertyChanged += (s, e) => identified |= e.PropertyName == nameof(device.IdentifyResult) && device.IdentifyResult;

            device.Identify();

            DspInitSupport.WaitFor(() => identified);
        }
    }
}
