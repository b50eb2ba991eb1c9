using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ArmoniaProManager.DataManager;
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Device;
using ArmoniaProManager.Plugin.DSPInit.Model;
using ArmoniaProManager.Plugin.DSPInit.RootShell;
using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using Caliburn.Micro;
using Newtonsoft.Json;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Remote;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Entities;
using PowersoftSDK.Network.Helpers.WIZnet;
using PowersoftSDK.Network.Helpers.WIZnet.Models;
using Xunit;
using Controller = ArmoniaProManager.RemoteController.RemoteController;

namespace ArmoniaProManager.Tests.DspInit
{
    public class RemoteInitializationTests : IDisposable
    {
        // Mono does not map the IPv4 sender into the server's dual-mode socket as .NET Framework does (see RemoteControllerTests).
        public RemoteInitializationTests() => Program.ProgramSupport.Field(typeof(Controller), "m_clientEndpoint").SetValue(null, new IPEndPoint(IPAddress.Any.MapToIPv6(), 0));

        public void Dispose() => Program.ProgramSupport.Field(typeof(Controller), "m_clientEndpoint").SetValue(null, new IPEndPoint(IPAddress.Any, 0));

        // The request comes in on the remote port; the wizard, shown afresh in remote mode, opens every adapter, discovers, picks the
        // amplifier the request names and moves on. InitializationType.OnActivate names the message-box enums, so under Mono the chain
        // stops there: the test takes its remote branch (custom model for an OEM request that may load one); from there the TTM pane
        // loads the request's settings package, DoInitialization plays the macro on the amplifier and the reply goes back on the socket
        // (a TTM whose reset the amplifier refuses: its successful run waits 90 s for the reboot).
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnInitDspRequestDrivesTheWizardToTheAmplifierItNamesAndIsAnsweredOnTheSameSocket(bool byMac)
        {
            using var support = new DspInitSupport();
            using var program = new DspInitProgram(DspInitProgram.Model<TTMModelData>("M1", DspType.TTM, true, basedOn: "DTTM12K4-TTM12K4"));
            using var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)) { Client = { ReceiveTimeout = 20000 } };
            program.Shell.LoggedUserProvider = ProManagerLoggedUserProvider.Instance;
            var adapter = program.RemoteEntities.NetworkManagerControl.NetworkInterfaces.First(n => n.Type == NICType.UDP);
            var amplifier = support.Amplifier(DspType.TTM, "DTTM12K4-TTM12K4");
            amplifier.Refuse = item => item is string line && line.StartsWith("/sbin/shutdown");
            amplifier.Address = IPAddress.Parse(adapter.IP);
            WIZnetManager.WiznetDevices["amplifier"] = new WIZnet { IpAddress = amplifier.Address, MacAddress = PhysicalAddress.Parse("0A1B2C3D4E5F") };
            var package = Path.Combine(program.SettingsPath, "ttm.zip");
            Assert.True(DSPInitContext.Instance.SaveSettings(false, new DSPInitSettings { ModelUniqueID = "M1", SkipFirmwareUpdate = true }, DspType.TTM, package));
            var device = byMac ? new FindableDevice { MacAddress = "0a:1b:2c:3d:4e:5f" } : new FindableDevice { CommunicationID = adapter.IP + ":8002" };
            var request = Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(new InitRequest { Tag = "run 1", Device = device, OEM = true, SettingsFile = package }));

            try
            {
                client.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, 40405));
                DspInitSupport.WaitFor(() => program.InitializationType.IsActive);
                Assert.Equal(amplifier.UniqueId, DSPInitContext.Instance.Session.SelectedDevice.UniqueId);
                Assert.True(program.Shell.DisableUserInteraction);
                TakeTheRemoteChoice(program.InitializationType);
                var from = new IPEndPoint(IPAddress.Any, 0);

                Assert.Equal("{\"ID\":1,\"Tag\":\"run 1\",\"Result\":1,\"Message\":\"Cannot initialize device\"}", Encoding.ASCII.GetString(client.Receive(ref from)));
                Assert.Equal("M1", DSPInitContext.Instance.Session.CurrentSettings.ModelUniqueID);
                Assert.Equal("ls rm /opt/device/bin/x8-write_oem_manufacter LoginConditionedCommand /sbin/shutdown", DspInitSupport.Received(amplifier));
                DspInitSupport.WaitFor(() => !program.Shell.DisableUserInteraction && !RemoteControllerContext.Istance.Enable);
            }
            finally
            {
                WIZnetManager.WiznetDevices.TryRemove("amplifier", out _);
            }
        }

        // Each family's selection pane answers a request whose settings package it cannot load, re-enables the UI and leaves remote mode.
        [Theory]
        [InlineData(DspType.TTM, "DTTM12K4-TTM12K4", true)]
        [InlineData(DspType.LOTO, "DLPX_ND", false)]
        public void ARequestWhoseSettingsCannotBeLoadedIsAnsweredAsInvalid(DspType type, string modelId, bool oem)
        {
            using var support = new DspInitSupport();
            using var program = new DspInitProgram(type == DspType.TTM ? DspInitProgram.Model<TTMModelData>("C1", type, true, modelId) : DspInitProgram.Model<ModelData>("C1", type, true, modelId));
            var replies = Request(program.Root, new InitRequest { Tag = "bad", OEM = oem, SettingsFile = Path.Combine(program.SettingsPath, "missing.zip") });
            program.Choose(support.Select(support.Amplifier(type, modelId)));
            Assert.True(program.Shell.DisableUserInteraction);

            TakeTheRemoteChoice(program.InitializationType);

            Assert.Equal((RequestResponseID.INIT_DSP_RESPONSE, "bad", 1, "Settings are invalid"), (replies.Single().ID, replies.Single().Tag, replies.Single().Result, replies.Single().Message));
            Assert.False(program.Shell.DisableUserInteraction);
            Assert.False(RemoteControllerContext.Istance.Enable);
        }

        // The request's amplifier is matched before it connects, and the step is left first: its connection moves the wizard no further.
        [Fact]
        public void TheRequestsAmplifierConnectingAfterTheStepIsLeftMovesNothing()
        {
            using var program = new DspInitProgram();
            RemoteControllerContext.Istance.Enable = true;
            RemoteControllerContext.Istance.Device = new FindableDevice { MacAddress = "0A:1B:2C:3D:4E:5F" };
            program.Root.ActivateItem(program.RemoteEntities);
            var device = program.Device(DspType.ADAU);
            device.Entity.IsConnected = false;
            device.Visibile = true;
            device.UpdateMacAddress("0A:1B:2C:3D:4E:5F");
            program.RemoteEntities.DiscoveryManagerControl.Devices = new BindableCollection<DeviceViewModel> { device };
            Assert.Same(device, program.RemoteEntities.DiscoveryManagerControl.SelectedDevice);

            program.Choose(device);
            DspInitProgram.PastWpf(() => device.Entity.IsConnected = true);

            Assert.Same(program.InitializationType, program.Root.ActiveItem);
        }

        // While the step waits for the request's amplifier, a discovery round (which resets the audio system) follows every three
        // seconds; once the step is left, none.
        [Fact]
        public void NoDiscoveryRoundForTheRequestsAmplifierFollowsOnceTheStepIsLeft()
        {
            using var program = new DspInitProgram();
            RemoteControllerContext.Istance.Enable = true;
            RemoteControllerContext.Istance.Device = new FindableDevice { CommunicationID = "absent" };
            program.Root.ActivateItem(program.RemoteEntities);
            DspInitProgram.PastWpf(() => program.Root.ActivateItem(program.InitializationType));
            var entity = new BaseEntity();
            program.Host.AudioSystem.AddEntity(entity);

            Thread.Sleep(4000);

            Assert.Contains(entity, program.Host.AudioSystem.Entities);
        }

        [Theory]
        [InlineData(RequestResponseID.INIT_DSP, "{\"ID\":0,\"Tag\":\"t\",\"Device\":{\"CommunicationID\":\"0A1B2C\"},\"SettingsFile\":\"s.zip\",\"Serial\":\"42\"}", true)]
        [InlineData(RequestResponseID.INIT_DSP, "{\"ID\":0,\"Device\":\"0A1B2C\"}", false)]
        [InlineData(RequestResponseID.INIT_DSP_RESPONSE, "{\"ID\":1}", false)]
        public void OnlyAnInitDspRequestThatReadsAsOneIsAccepted(RequestResponseID type, string json, bool accepted)
        {
            using var support = new DspInitSupport();
            var root = new RootShellPaneViewModel(support, null);

            Assert.Equal(accepted, root.ValidateRequest(type, json, out var request));

            if (accepted)
                Assert.Equal(("0A1B2C", "s.zip", "42"), (((InitRequest)request).Device.CommunicationID, ((InitRequest)request).SettingsFile, ((InitRequest)request).Serial));
        }

        // The request handed to the wizard as the shell hands it on; the replies it sends back.
        private static List<BaseResponse> Request(RootShellPaneViewModel root, InitRequest request)
        {
            var replies = new List<BaseResponse>();
            root.ProcessRemoteMessageCompleted += (s, e) => { lock (replies) replies.Add(e.Value); };
            Assert.True(root.ValidateRequest(RequestResponseID.INIT_DSP, JsonConvert.SerializeObject(request), out var validated));
            root.ProcessRemoteMessage(validated);
            return replies;
        }

        // The remote branch of InitializationType.OnActivate, which Mono cannot compile.
        private static void TakeTheRemoteChoice(InitializationType type)
        {
            if (RemoteControllerContext.Istance.OEM && type.IsCustomModelEnabled && type.CanLoadCustomModel)
                type.CustomModel();
            else
                type.PowersoftModel();
        }
    }
}
