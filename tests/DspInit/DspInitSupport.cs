using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ArmoniaProManager.DataManager;
using ArmoniaProManager.Framework;
using ArmoniaProManager.Model;
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Device;
using ArmoniaProManager.Plugin.DSPInit.RootShell;
using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using Caliburn.Micro;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Entities;
using PowersoftSDK.Globalization.Interfaces;
using FileTypeManager = PowersoftSDK.IO.FileTypeManager;
using PowersoftSDK.Macroing;
using PowersoftSDK.Network;
using PowersoftSDK.UI.ViewModels.WizardShell;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using PowersoftSDK.Xml.Serialization;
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

        // The vendor's Loto table (amplifiers -> amplifier model -> configuration -> ways) does not ship with the stand-in:
        // the pane's copy gets the one row a test uses, one amplifier of model 0 in configuration 0, ways bypassed or bridged.
        public static void AddLotoTableRow(InitializationSelectionLoto loto)
        {
            var table = (LotoConfigurations)typeof(InitializationSelectionLoto).GetField("m_combo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loto);
            table[1] = new Dictionary<LotosAmpModelsEnum, Dictionary<LotosAmpConfigurationsEnum, List<OutConfigurationDetailed>>>
            {
                [0] = new Dictionary<LotosAmpConfigurationsEnum, List<OutConfigurationDetailed>>
                {
                    [0] = Enumerable.Range(0, 4).Select(i => new OutConfigurationDetailed(i)
                    {
                        Gain = i < 2 ? 3 : 6,
                        Configuration = WayConfiguration.NVersusNBridged,
                        AvailableOutputModes = { new SerializableKeyValuePair<WayMode, int> { Key = WayMode.Bypass, Value = 0 }, new SerializableKeyValuePair<WayMode, int> { Key = WayMode.Bridge, Value = 1 } },
                    }).ToList(),
                },
            };
        }

        public static T Model<T>(string uniqueId, DspType type, bool custom, string basedOn = "MODEL1") where T : ModelData, new() =>
            new T { UniqueId = uniqueId, Name = uniqueId + " name", DSPType = type, IsCustom = custom, BasedOn = basedOn };

        public void Dispose()
        {
            foreach (var plugin in Host.Plugins)
                plugin.Deactivate();
            ArmoniaProManager.RemoteController.RemoteController.Stop();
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
}
