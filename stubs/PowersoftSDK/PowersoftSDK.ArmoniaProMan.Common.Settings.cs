// Stand-in for the vendor SDK namespace PowersoftSDK.ArmoniaProMan.Common.Settings, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Entities;
using PowersoftSDK.Xml.Serialization;

namespace PowersoftSDK.ArmoniaProMan.Common.Settings;

// Every folder lies under SettingsPath: Models/<type> (factory model files), Models/<type>/<id> (factory model
// resources), CustomModels/<type>/<id> (custom model: <id>.xml, Images, Images/FWSplash, Pam), Modules/<type>, SpeakersLibrary.
public class SettingsManager
{
    private static SettingsManager s_istance;

    public static SettingsManager Istance => s_istance ??= new SettingsManager();

    public static IAudioPluginHost Host { get; set; }

    public string SettingsPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Powersoft", "ProManagerPlus", "Settings");

    public string CustomSpeakerLibraryPath => ensure(Path.Combine(SettingsPath, "SpeakersLibrary"));

    public void EnsureSettingsPath() => ensure(SettingsPath);

    public List<ModelData> GetCustomModels(bool reload = false)
    {
        var models = new List<ModelData>();
        var root = Path.Combine(SettingsPath, "CustomModels");
        if (!Directory.Exists(root))
            return models;
        foreach (var folder in Directory.GetDirectories(root).SelectMany(Directory.GetDirectories))
        {
            var file = Path.Combine(folder, Path.GetFileName(folder) + ".xml");
            if (!File.Exists(file))
                continue;
            try
            {
                models.Add(ModelDataProvider.LoadModelData(file));
            }
            catch (InvalidOperationException)
            {
            }
        }
        return models;
    }

    public string CreateModelPath(DspType dspType, string modelUniqueId) => ensure(Path.Combine(SettingsPath, "CustomModels", dspType.ToString(), modelUniqueId));

    public string GetImagePath(bool powersoftModel, string modelUniqueId, DspType dspType) => ensure(Path.Combine(modelPath(powersoftModel, modelUniqueId, dspType), "Images"));

    public string GetPamPath(bool powersoftModel, string modelUniqueId, DspType dspType) => ensure(Path.Combine(modelPath(powersoftModel, modelUniqueId, dspType), "Pam"));

    public string GetFirmwareDisplaySplashScreenPath(string modelUniqueId, DspType dspType) => ensure(Path.Combine(GetImagePath(false, modelUniqueId, dspType), "FWSplash"));

    public List<string> GetModulesFiles(DspType dspType, string subFolder)
    {
        var folder = Path.Combine(SettingsPath, "Modules", dspType.ToString(), subFolder);
        return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToList() : new List<string>();
    }

    public ModuleData GetModule(DspType dspType, string subFolder, string moduleName)
    {
        if (string.IsNullOrEmpty(moduleName))
            return null;
        var file = Path.Combine(SettingsPath, "Modules", dspType.ToString(), subFolder, moduleName + ".xml");
        if (!File.Exists(file))
            return null;
        using var stream = File.OpenRead(file);
        return (ModuleData)XmlSerializerCache.Default.GetSerializer(typeof(ModuleData)).Deserialize(stream);
    }

    public List<string> GetModelsFilesWithPath(DspType dspType, string subFolder)
    {
        var folder = Path.Combine(SettingsPath, "Models", dspType.ToString(), subFolder);
        return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml").OrderBy(n => n).ToList() : new List<string>();
    }

    private string modelPath(bool powersoftModel, string modelUniqueId, DspType dspType) =>
        powersoftModel ? Path.Combine(SettingsPath, "Models", dspType.ToString(), modelUniqueId) : CreateModelPath(dspType, modelUniqueId);

    private static string ensure(string folder)
    {
        Directory.CreateDirectory(folder);
        return folder;
    }
}
