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
    public string FileName { get; set; }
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
    public double GlobalSensitivity { get; set; }
    public List<double> Gains { get; set; } = new();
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
    [System.ComponentModel.DefaultValue(0)]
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
    public string Name { get; set; }
    public string FilterPresetByName { get; set; }
    public string Ch1Enabled { get; set; }
    public string Ch2Enabled { get; set; }
    public List<ParameterInfo> DefaultParameters { get; set; } = new();
}

public enum enParameterType
{
    dSOA_Num_Chans,
}

// A DSP parameter of a module: where it lies in the parameter block and the value to write.
public class ParameterInfo
{
    public ParameterInfo()
    {
    }

    public ParameterInfo(enParameterType type, double value)
    {
        Type = type;
        Value = value;
    }

    public enParameterType Type { get; set; }
    public double Value { get; set; }
    public int Channel { get; set; }
    public int Offset { get; set; }
    public int Size { get; set; }
    public bool IsSoaParameter { get; set; }

    public int getOffset() => Offset;
    public int getSize() => Size;
}

// A firmware of the online feed or of the firmware folder (Offline).
public class FirmwareInfo
{
    public FirmwareInfo()
    {
    }

    public FirmwareInfo(string model, string uri, Version version)
    {
        Model = model;
        Uri = uri;
        Version = version;
        FileName = Path.GetFileName(uri);
    }

    public string Model { get; set; }
    public string Uri { get; set; }
    public string FileName { get; set; }
    public bool Offline { get; set; }
    [XmlIgnore]
    public Version Version { get; set; }
    [XmlElement("Version")]
    public string VersionText { get => Version?.ToString(); set => Version = value == null ? null : Version.Parse(value); }
}

public struct SerializableKeyValuePair<TKey, TValue>
{
    public TKey Key { get; set; }
    public TValue Value { get; set; }
}

public enum WayMode
{
    Bypass,
    VMeterIncluded,
    Bridge,
    Bridged,
}

public enum WayConfiguration
{
    NVersusNBridged,
    NVersusNPlusOneBridged,
}

public enum ArmoniaOverrideLotoEnum
{
    MaxV,
    Vpeak,
    ClipLimiter,
    MaxArms,
    MaxWavg,
    PowerMeter,
    CurrentMeter,
    TruePowerLimiter,
    CurrentLimiter,
    Damping,
    LiveImpedance,
    Diagnostic,
    LoadMonitor,
    NominalImpedanceDetection,
}

// The amplifiers a Loto drives and how each is configured: plain stand-in names, the values of the Loto table (Utils).
public enum LotosAmpModelsEnum
{
    AmplifierA,
    AmplifierB,
}

public enum LotosAmpConfigurationsEnum
{
    Stereo,
    Bridged,
}

// What is connected to one amplifier input of a Loto: the amplifier model and its configuration.
public class OutConfiguration : PropertyChangedBase
{
    private LotosAmpModelsEnum? m_ampModel;
    private LotosAmpConfigurationsEnum? m_ampConfiguration;

    public OutConfiguration(int index)
    {
        Index = index;
    }

    public int Index { get; }
    public LotosAmpModelsEnum? AmpModel { get => m_ampModel; set { m_ampModel = value; NotifyOfPropertyChange(() => AmpModel); } }
    public LotosAmpConfigurationsEnum? AmpConfiguration { get => m_ampConfiguration; set { m_ampConfiguration = value; NotifyOfPropertyChange(() => AmpConfiguration); } }
}

// One output way of a Loto as configured: amplifier, configuration, mode, gain and the values it overrides.
public class OutConfigurationDetailed : PropertyChangedBase
{
    private double m_gain;
    private SerializableKeyValuePair<WayMode, int>? m_outputMode;

    public OutConfigurationDetailed()
    {
    }

    public OutConfigurationDetailed(int index)
    {
        Index = index;
    }

    public int Index { get; set; }
    // An equal value raises no change: the Loto pane copies a way's gain and mode to its paired way on each change.
    public double Gain { get => m_gain; set { if (m_gain == value) return; m_gain = value; NotifyOfPropertyChange(() => Gain); } }
    public SerializableKeyValuePair<WayMode, int>? OutputMode { get => m_outputMode; set { if (Equals(m_outputMode, value)) return; m_outputMode = value; NotifyOfPropertyChange(() => OutputMode); } }
    public BindableCollection<SerializableKeyValuePair<WayMode, int>> AvailableOutputModes { get; set; } = new();
    public LotosAmpModelsEnum? Model { get; set; }
    public WayConfiguration? Configuration { get; set; }
    [XmlIgnore]
    public IDictionary<ArmoniaOverrideLotoEnum, object> ArmoniaValues { get; set; } = new Dictionary<ArmoniaOverrideLotoEnum, object>();

    public void Reset()
    {
        AvailableOutputModes.Clear();
        OutputMode = null;
        Model = null;
        Configuration = null;
        ArmoniaValues = new Dictionary<ArmoniaOverrideLotoEnum, object>();
        Gain = 0;
    }
}

// Amplifiers connected -> amplifier model -> configuration -> the ways it gives.
public class LotoConfigurations : Dictionary<int, Dictionary<LotosAmpModelsEnum, Dictionary<LotosAmpConfigurationsEnum, List<OutConfigurationDetailed>>>>
{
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
