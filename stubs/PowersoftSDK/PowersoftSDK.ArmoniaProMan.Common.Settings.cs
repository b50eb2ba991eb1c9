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
// resources), CustomModels/<type> (custom model files <id>.xml), CustomModels/<type>/<id> (its Images, Images/FWSplash, Pam),
// Modules/<type>, SpeakersLibrary,
// Firmware/<type>, FirmwareDisplay/<type>, Presets/<type> (<name>.preset).
public class SettingsManager
{
    private static SettingsManager s_istance;

    public static SettingsManager Istance => s_istance ??= new SettingsManager();

    public static IAudioPluginHost Host { get; set; }

    public string SettingsPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Powersoft", "ProManagerPlus", "Settings");

    public string CustomSpeakerLibraryPath => ensure(Path.Combine(SettingsPath, "SpeakersLibrary"));

    public string PresetRootPath { get; set; }

    public List<ModelData> KnownModels { get; private set; } = new();

    public void EnsureSettingsPath() => ensure(SettingsPath);

    // The factory models (Models/<type>/*.xml) and the custom ones, read again from disk when asked or never read yet.
    public List<ModelData> GetKnownModels(bool loadModels = false)
    {
        if (!loadModels && KnownModels.Count > 0)
            return KnownModels;
        var models = new List<ModelData>();
        var root = Path.Combine(SettingsPath, "Models");
        foreach (var file in Directory.Exists(root) ? Directory.GetDirectories(root).SelectMany(d => Directory.GetFiles(d, "*.xml")) : Enumerable.Empty<string>())
        {
            try
            {
                var model = ModelDataProvider.LoadModelData(file);
                model.FileName = file;
                models.Add(model);
            }
            catch (InvalidOperationException)
            {
            }
        }
        models.AddRange(GetCustomModels());
        return KnownModels = models;
    }

    public string getSettingsPath(bool powersoftModel, DspType dspType) => ensure(Path.Combine(SettingsPath, powersoftModel ? "Models" : "CustomModels", dspType.ToString()));

    public string GetFirmwarePath(DspType dspType) => ensure(Path.Combine(SettingsPath, "Firmware", dspType.ToString()));

    public string GetFirmwareDisplayPath(DspType dspType) => ensure(Path.Combine(SettingsPath, "FirmwareDisplay", dspType.ToString()));

    public string GetPresetPath(DspType dspType) => ensure(Path.Combine(SettingsPath, "Presets", dspType.ToString()));

    public string GetModuleFolderPath(DspType dspType, string subFolder) => ensure(Path.Combine(SettingsPath, "Modules", dspType.ToString(), subFolder));

    // A model's module lies in the model's folder; one found only in its type's folder (where custom models take theirs from) is read there.
    public string GetModulePath(DspType dspType, string subFolder, string moduleName)
    {
        var file = Path.Combine(GetModuleFolderPath(dspType, subFolder), moduleName + ".xml");
        var typeFile = Path.Combine(GetModuleFolderPath(dspType, string.Empty), moduleName + ".xml");
        return File.Exists(file) || !File.Exists(typeFile) ? file : typeFile;
    }

    // The firmware files of a type, by path: the panes select an imported firmware by the path the import gives.
    public List<string> GetFirmwareFiles(DspType dspType, bool crossCheckSupportedVersion = false) =>
        Directory.GetFiles(GetFirmwarePath(dspType)).OrderBy(n => n).ToList();

    public byte[] GetFirmwareByteArray(bool powersoftModel, DspType dspType, string firmware)
    {
        var file = Directory.GetFiles(GetFirmwarePath(dspType)).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == firmware);
        return file == null ? null : File.ReadAllBytes(file);
    }

    // The preset names of a type, those whose name holds the filter when one is given.
    public List<string> GetPresetFiles(DspType dspType, string filter) =>
        Directory.GetFiles(GetPresetPath(dspType), "*.preset").Select(Path.GetFileNameWithoutExtension)
            .Where(n => string.IsNullOrEmpty(filter) || n.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(n => n).ToList();

    public byte[] GetPresetByteArray(DspType dspType, string presetName) => File.ReadAllBytes(Path.Combine(GetPresetPath(dspType), presetName + ".preset"));

    // The PAM names (.pam and .pam2) of a factory model.
    public List<string> GetPamFiles(DspType dspType, string modelUniqueId) =>
        Directory.GetFiles(GetPamPath(true, modelUniqueId, dspType)).Where(f => f.EndsWith(".pam", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".pam2", StringComparison.OrdinalIgnoreCase))
            .Select(Path.GetFileNameWithoutExtension).Distinct().OrderBy(n => n).ToList();

    // The custom models: CustomModels/<type>/<id>.xml, each remembering the file it was read from.
    public List<ModelData> GetCustomModels(bool reload = false)
    {
        var models = new List<ModelData>();
        var root = Path.Combine(SettingsPath, "CustomModels");
        if (!Directory.Exists(root))
            return models;
        foreach (var file in Directory.GetDirectories(root).SelectMany(d => Directory.GetFiles(d, "*.xml")))
        {
            try
            {
                var model = ModelDataProvider.LoadModelData(file);
                model.FileName = file;
                models.Add(model);
            }
            catch (InvalidOperationException)
            {
            }
        }
        return models;
    }

    // The folder of a type's custom model files, with the model's own folder (images, PAM files) made beside them.
    public string CreateModelPath(DspType dspType, string modelUniqueId)
    {
        ensure(modelPath(false, modelUniqueId, dspType));
        return getSettingsPath(false, dspType);
    }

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
        var file = GetModulePath(dspType, subFolder, moduleName);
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
        Path.Combine(getSettingsPath(powersoftModel, dspType), modelUniqueId);

    private static string ensure(string folder)
    {
        Directory.CreateDirectory(folder);
        return folder;
    }
}
