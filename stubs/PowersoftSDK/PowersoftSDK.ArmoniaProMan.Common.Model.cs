// Stand-in for the vendor SDK namespace PowersoftSDK.ArmoniaProMan.Common.Model, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Caliburn.Micro;
using PowersoftSDK.ArmoniaProMan.Common.Enum;
using PowersoftSDK.Entities;
using PowersoftSDK.Events;
using PowersoftSDK.Xml.Serialization;

namespace PowersoftSDK.ArmoniaProMan.Common.Model;

[XmlInclude(typeof(TTMModelData)), XmlInclude(typeof(MezzoModelData)), XmlInclude(typeof(LotoModelData))]
public class ModelData
{
    public string UniqueId { get; set; }
    public string Name { get; set; }
    public string Category { get; set; }
    public DspType DSPType { get; set; }
    public string Family { get; set; }
    public string Description { get; set; }
    public string BasedOn { get; set; }
    public bool PowersoftManufacturerCompatibility { get; set; }
    public ModelImage Image { get; set; }
    public string Resources { get; set; }
    public bool IsCustom { get; set; }
    public bool IsModified { get; set; }
    public DateTime LastModified { get; set; }
    public string RemoteCloudFile { get; set; }
    public bool CustomFirmwareFeed { get; set; }
    public int ModulesCount { get; set; }
    public List<string> Modules { get; set; } = new();
    public string DefaultPam { get; set; }
    public string LockingPassword { get; set; }
    public List<EEPromPreset> EEPromPresetsList { get; set; } = new();
}

public class TTMModelData : ModelData
{
    public RackAmpliImageSize ImageAspectRatio { get; set; }
    public bool LoadSpeakerPresetLibrary { get; set; }
    public bool AllowUserPreset { get; set; }
    public TTMAvailableColorsPaletteEnum SelectedColorPalette { get; set; }
    public string FirmwareDisplaySplashScreen { get; set; }
}

public class MezzoModelData : ModelData
{
}

public class LotoModelData : ModelData
{
    public string ConfigurationUniqueId { get; set; }
    public bool IsBasic { get; set; }
    public bool IsUserInteractionDisplay { get; set; }
    public BindableCollection<LotoBank> LotoBanks { get; set; } = new();
    public int SelectedMemoryBanks { get; set; }
    public bool MemoryNavigationBankMode { get; set; }
    public bool IsLastBankReservedToUser { get; set; }
    public bool EnergySaveModeMute { get; set; }
    public bool TestSysModeSpeaker { get; set; }
    public bool ExternalVolumePOTsEnable { get; set; }
    public LotoLedColorsEnum OnExternalLedColor { get; set; }
    public LotoLedColorsEnum MatchingExternalLedColor { get; set; }
    public LotoLedColorsEnum InputClipExternalLedColor { get; set; }
    public LotoLedColorsEnum OutpuClipExternalLedColor { get; set; }
    public LotoLedColorsEnum OutputLimitExternalLedColor { get; set; }
    public LotoLedColorsEnum EnergySaveExternalLedColor { get; set; }
    public SpareButtonModeEnum SpareButtonMode { get; set; }
    public TTMAvailableColorsPaletteEnum SelectedColorPalette { get; set; }
    public string FirmwareDisplaySplashScreen { get; set; }
    public uint ASPKLibraryRevision { get; set; }
}

public class LotoBank
{
    public bool? IsEnabled { get; set; }
    public LotoLedColorsEnum BankColor { get; set; }
    public BindableCollection<LotoSlotBase> LotoSlots { get; set; } = new();
}

[XmlInclude(typeof(PamLotoSlot))]
public class LotoSlotBase
{
    public string FileName { get; set; }
}

public class PamLotoSlot : LotoSlotBase
{
}

public enum LotoLedColorsEnum
{
    None,
}

public enum SpareButtonModeEnum
{
    NoSpareModBusRack,
}

public class ModelImage
{
    public string Width { get; set; }
    public string Height { get; set; }
    public string Source { get; set; }
    public string IsRackable { get; set; }
    public string RackSlots { get; set; }
}

public enum enModuleType
{
    Undefined,
}

public class ModuleData
{
    public enModuleType ModuleType { get; set; }
    public string UniqueID { get; set; }
}

public class EEPromPreset
{
    public EEPromPreset()
    {
    }

    public EEPromPreset(string presetName, bool isLocked)
    {
        PresetName = presetName;
        IsLocked = isLocked;
    }

    public string PresetName { get; set; }
    public bool IsLocked { get; set; }
}

// Model files are XML written through the ModelData serializer, so a subtype comes back as itself.
public static class ModelDataProvider
{
    public static void StoreModelData(ModelData model, string path)
    {
        using var stream = File.Create(path);
        XmlSerializerCache.Default.GetSerializer(typeof(ModelData)).Serialize(stream, model);
    }

    public static ModelData LoadModelData(string path)
    {
        using var stream = File.OpenRead(path);
        return (ModelData)XmlSerializerCache.Default.GetSerializer(typeof(ModelData)).Deserialize(stream);
    }
}

public delegate void MessageHandler(EventArgsWrapper<string> e);
