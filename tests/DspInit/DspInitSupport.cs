using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using ArmoniaProManager.DataManager;
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Device;
using ArmoniaProManager.Plugin.DSPInit.Model;
using ArmoniaProManager.Plugin.DSPInit.RootShell;
using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using Caliburn.Micro;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.CustomModels;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Entities;
using PowersoftSDK.Interfaces;
using PowersoftSDK.Network;
using PowersoftSDK.Network.Abstraction.Udp;
using PowersoftSDK.WebSDK.OAuth;
using PowersoftSDK.WebSDK.OAuth.Responses;
using PowersoftSDK.WebSDK.OEM.Enums;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using PowersoftSDK.WebSDK.OEM.Models;
using PowersoftSDK.WebSDK.OEM.Models.CompaniesAggregations;

namespace ArmoniaProManager.Tests.DspInit
{
    // The plug-in's world on this machine: a host whose audio system has a loopback link, the SDK's custom model plug-in,
    // settings and %AppData% in a temporary folder, an OEM workspace signed in through the program's login manager and the
    // program's cloud (its licence answers refuse). Disposing unplugs the amplifiers and restores what it changed.
    internal sealed class DspInitSupport : IDisposable, IAudioPluginHost
    {
        private readonly string m_settingsPath = SettingsManager.Istance.SettingsPath;
        private readonly string m_configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly List<Amplifier> m_amplifiers = new List<Amplifier>();
        private readonly CustomModelsPlugin m_customModels;

        public DspInitSupport()
        {
            Directory.CreateDirectory(Folder);
            SettingsManager.Istance.SettingsPath = Path.Combine(Folder, "Settings");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
            AudioSystem.CommunicationManager.AddLinkManager(new UdpLinkManager(new IPEndPoint(IPAddress.Loopback, 8001), 8002, IPAddress.Parse("255.0.0.0"), ""));
            SignIn(new OemWorkspace
            {
                CompanyUserRole = new BusinessCompanyUserRole { BusinessCompany = new BusinessCompany { CompanyName = "Acme" } },
                OemCompany = new OEMCompany { CompanyId = Guid.NewGuid(), ManufacturerCode = "ACME", ManufacturerCodeDisplayed = "ACME", Options = { UserOptions.OPTION_REMOTECONTROL_APP, UserOptions.OPTION_FLEXA_APP } },
            });
            IoC.GetInstance = (type, key) =>
                type == typeof(IAudioPluginHost) ? this
                : type == typeof(IOemLoginManager) ? ProManagerLoginManager.Instance
                : type == typeof(ICloudDataManager) ? CloudDataManager.Istance
                : (object)null;
            m_customModels = new CustomModelsPlugin(this);
            m_customModels.Activate();
        }

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public AudioSystem AudioSystem { get; } = new AudioSystem(TimeSpan.Zero, TimeSpan.Zero, 3, 500);
        public IApplicationInfo Info => null;
        public string PluginsDirectory => Folder;
        public CustomModelsPlugin CustomModels => m_customModels;

        public Amplifier Amplifier(DspType type, string modelId, string vendorString = "")
        {
            var amplifier = new Amplifier { DspType = type, ModelId = modelId, VendorString = vendorString, DiscoveryString = type + "|" + modelId, Serial = "123456" };
            m_amplifiers.Add(amplifier);
            return amplifier;
        }

        // The amplifier discovered and selected, as the discovery pane leaves it in the session.
        public DeviceViewModel Select(Amplifier amplifier)
        {
            AudioSystem.CommunicationManager.Discovery();
            var device = new DeviceViewModel(AudioSystem.RemoteEntities.Single(e => e.UniqueId == amplifier.UniqueId))
            {
                DspType = amplifier.DspType, IsDante = amplifier.Dante, Serial = amplifier.Serial,
            };
            DSPInitContext.Instance.Session.SelectedDevice = device;
            return device;
        }

        public static T Save<T>(T model) where T : ModelData
        {
            model.IsCustom = true;
            ModelDataProvider.StoreModelData(model, Path.Combine(SettingsManager.Istance.CreateModelPath(model.DSPType, model.UniqueId), model.UniqueId + ".xml"));
            return model;
        }

        // The wizard as the program joins it, moved to the initialization pane of a selection pane with the session set as
        // the selection panes leave it; returns once the initialization has ended (or failed to start).
        public DoInitialization Initialize(bool powersoftModel, DSPInitSettings settings, out RootShellPaneViewModel root)
        {
            DSPInitContext.Instance.Session.PowersoftModel = powersoftModel;
            DSPInitContext.Instance.Session.CurrentSettings = settings;
            DSPInitContext.Instance.Session.DeviceSerialNumber = "123456";
            SettingsManager.Istance.GetKnownModels(loadModels: true);
            root = new RootShellPaneViewModel(this, null);
            var selection = new InitializationSelectionCustomModelOnly((InitializationType)root.Childrens[0].Childrens[0], this);
            var initialization = (DoInitialization)selection.Childrens[0];
            root.ActivateItem(initialization);
            WaitFor(() => initialization.Status != InitializationStatus.Progress);
            return initialization;
        }

        // What reached the amplifier, in order: a shell line by its first word, an upload by its remote path, a command by its type.
        public static string Received(Amplifier amplifier)
        {
            lock (amplifier.Received)
                return string.Join(" ", amplifier.Received.Select(item => item is string line ? line.Split(' ')[0] : item is KeyValuePair<string, string> file ? file.Value : item.GetType().Name));
        }

        public static void WaitFor(Func<bool> condition) => Assert(SpinWait.SpinUntil(condition, 20000));

        private static void Assert(bool done) => Xunit.Assert.True(done, "Timed out");

        private static void SignIn(OemWorkspace workspace)
        {
            SignInService.Istance.Account = new UserInfo { UserName = "tester" };
            SignInService.Istance.Workspace = workspace;
            ProManagerLoginManager.Instance.Login(false, CancellationToken.None).Wait();
            SignInService.Istance.Account = null;
        }

        public void Dispose()
        {
            m_amplifiers.ForEach(a => a.Dispose());
            m_customModels.Deactivate();
            SignIn(null);
            DSPInitContext.Instance.Session.SelectedDevice = null;
            DSPInitContext.Instance.Session.CurrentSettings = null;
            SettingsManager.Istance.SettingsPath = m_settingsPath;
            SettingsManager.Istance.GetKnownModels(loadModels: true);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_configHome);
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
