using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System;
using ArmoniaProManager.DataManager;
using ArmoniaProManager.Framework;
using ArmoniaProManager.Model;
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Device;
using ArmoniaProManager.Plugin.DSPInit.Model;
using ArmoniaProManager.Plugin.DSPInit.RootShell;
using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using Caliburn.Micro;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Entities;
using PowersoftSDK.Globalization.Interfaces;
using PowersoftSDK.Interfaces;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network.Abstraction.Udp;
using PowersoftSDK.Network;
using PowersoftSDK.UI.ViewModels.WizardShell;
using PowersoftSDK.WebSDK.OAuth.Responses;
using PowersoftSDK.WebSDK.OAuth;
using PowersoftSDK.WebSDK.OEM.Enums;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using PowersoftSDK.WebSDK.OEM.Models.CompaniesAggregations;
using PowersoftSDK.WebSDK.OEM.Models;
using PowersoftSDK.Xml.Serialization;
using FileTypeManager = PowersoftSDK.IO.FileTypeManager;
using ShellViewModel = PowersoftSDK.UI.ViewModels.Shell.Shell;

namespace ArmoniaProManager.Tests.DspInit
{
    // The program started as it starts itself, in a fresh settings folder, with the DSP initializer's wizard shown in the
    // shell's browser; the models given are stored in that folder first, where the wizard reads them when it is shown.
    internal sealed class DspInitProgram : IDisposable
    {
        private readonly string m_previousSettingsPath = SettingsManager.Istance.SettingsPath;
        private readonly IPlatformProvider m_previousPlatform = PlatformProvider.Current;

        public DspInitProgram(params ModelData[] models)
        {
            SettingsPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            SettingsManager.Istance.SettingsPath = SettingsPath;
            foreach (var model in models)
                ModelDataProvider.StoreModelData(model, model.IsCustom
                    ? Path.Combine(SettingsManager.Istance.CreateModelPath(model.DSPType, model.UniqueId), model.UniqueId + ".xml")
                    : Path.Combine(SettingsManager.Istance.getSettingsPath(true, model.DSPType), model.UniqueId + ".xml"));
            DSPInitContext.Instance.Session = new DSPInitActiveSession();
            PlatformProvider.Current = new UiThread();
            Host = new Host(new ProManagerAppInfo(), FileTypeManager.Default);
            Shell = new ShellViewModel(null, null, null);
            IoC.GetInstance = (type, key) =>
                type == typeof(ICultureHost) ? CultureHost.Instance
                : type == typeof(ICloudDataManager) ? CloudDataManager.Istance
                : type == typeof(IOemLoginManager) ? ProManagerLoginManager.Instance
                : type == typeof(ShellViewModel) || type == typeof(PowersoftSDK.UI.Shell.IShell) ? Shell
                : type == typeof(IAudioPluginHost) ? Host
                : (object)null;
            Program.ProgramSupport.PluginFolder(true);
            Program.ProgramSupport.StopRemoteController();
            Program.ProgramSupport.Field(typeof(ArmoniaProManager.RemoteController.RemoteController), "MessageReceived").SetValue(null, null);
            Host.Startup(new string[0]);
            Root = Shell.Browser.Roots.OfType<RootShellPaneViewModel>().Single();
            ((IActivate)Shell.Browser).Activate();
            Shell.Browser.ActivateItem(Root);
        }

        public string SettingsPath { get; }
        public Host Host { get; }
        public ShellViewModel Shell { get; }
        public RootShellPaneViewModel Root { get; }
        public RemoteEntities RemoteEntities => (RemoteEntities)Root.Childrens[0];
        public InitializationType InitializationType => (InitializationType)RemoteEntities.Childrens[0];

        // A device as discovery makes it from the entity the amplifier announces.
        public DeviceViewModel Device(DspType type, string modelId = "MODEL1", string firmware = "2.0.0.0", bool dante = false) =>
            new DeviceViewModel(new RemoteEntity { ModelId = modelId, CommunicationId = "PS_0A1B2C", FirmwareVersionString = firmware, IsConnected = true }) { DspType = type, IsDante = dante };

        // The device picked in the list, then Next: the wizard shows the initialization type.
        public void Choose(DeviceViewModel device)
        {
            RemoteEntities.DiscoveryManagerControl.SelectedDevice = device;
            PastWpf(Root.MoveNext);
        }

        // Standard or custom model chosen: the wizard shows the selection pane it creates for the device's family. Its
        // DoInitialization is given a macro, so that showing it does not play one: playing is DoInitialization's own job.
        public T Select<T>(bool powersoftModel) where T : WizardShellPane
        {
            PastWpf(powersoftModel ? InitializationType.PowersoftModel : InitializationType.CustomModel);
            var pane = (T)Root.ActiveItem;
            ((DoInitialization)pane.Childrens[0]).Macros.Add(new Macro(DSPInitContext.Instance.Session.SelectedDevice.Entity));
            return pane;
        }

        public T Select<T>(DeviceViewModel device, bool powersoftModel) where T : WizardShellPane
        {
            Choose(device);
            return Select<T>(powersoftModel);
        }

        // A pane whose OnActivate names WPF types (the message-box enums) can't be compiled under Mono, which has no
        // PresentationFramework: there the step stops at that method, the pane already active; elsewhere it runs whole.
        public static void PastWpf(System.Action step)
        {
            try
            {
                step();
            }
            catch (FileNotFoundException e) when (e.FileName?.StartsWith("Presentation") == true)
            {
            }
        }

        // A file of the settings folder, written with its folders.
        public static string Write(string path, string text = "data")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public static string Store(ModuleData module, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
                XmlSerializerCache.Default.GetSerializer(typeof(ModuleData)).Serialize(stream, module);
            return path;
        }

        public static T Model<T>(string uniqueId, DspType type, bool custom, string basedOn = "MODEL1") where T : ModelData, new() =>
            new T { UniqueId = uniqueId, Name = uniqueId + " name", DSPType = type, IsCustom = custom, BasedOn = basedOn };

        public void Dispose()
        {
            foreach (var plugin in Host.Plugins)
                plugin.Deactivate();
            Program.ProgramSupport.StopRemoteController();
            RemoteControllerContext.Istance.Reset();
            PlatformProvider.Current = m_previousPlatform;
            SettingsManager.Istance.SettingsPath = m_previousSettingsPath;
            try
            {
                Directory.Delete(SettingsPath, true);
            }
            catch (IOException)
            {
            }
        }
    }

    // The program's work for the UI thread runs there one piece at a time: here, one piece at a time under a lock.
    internal sealed class UiThread : DefaultPlatformProvider, IPlatformProvider
    {
        public new void OnUIThread(System.Action action)
        {
            lock (this)
                action();
        }

        public new void BeginOnUIThread(System.Action action) => OnUIThread(action);

        public new System.Threading.Tasks.Task OnUIThreadAsync(System.Action action) => System.Threading.Tasks.Task.Run(() => OnUIThread(action));
    }

    // The plug-in's world on this machine: a host whose audio system has a loopback link, settings and %AppData% in a
    // temporary folder, an OEM workspace signed in through the program's login manager and the program's cloud (its licence
    // answers refuse). Disposing unplugs the amplifiers and restores what it changed.
    internal sealed class DspInitSupport : IDisposable, IAudioPluginHost
    {
        private readonly string m_settingsPath = SettingsManager.Istance.SettingsPath;
        private readonly string m_configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly List<Amplifier> m_amplifiers = new List<Amplifier>();
        private readonly Func<Type, string, object> m_getInstance = IoC.GetInstance;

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
        }

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public AudioSystem AudioSystem { get; } = new AudioSystem(TimeSpan.Zero, TimeSpan.Zero, 3, 500);
        public IApplicationInfo Info => null;
        public string PluginsDirectory => Folder;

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
            IoC.GetInstance = m_getInstance;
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
