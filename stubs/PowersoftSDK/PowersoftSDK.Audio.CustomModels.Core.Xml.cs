// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.CustomModels.Core.Xml, which can't be had: only the members this project calls.
using System.Collections.Generic;
using System.Linq;
using PowersoftSDK.Entities;

namespace PowersoftSDK.Audio.CustomModels.Core.Xml;

/// <summary>
/// Plain settable model classes. The copy constructor copies every property, giving new lists for
/// CustomProperties and CustomInterfaces that still share their elements, and keeps null lists
/// null. UpdateChildsVersions sets only DeviceFamily's version and does nothing when DeviceFamily
/// is null.
/// </summary>
public class CustomModelsInfo
{
    public List<CustomModelInfo> Models { get; set; } = new();
}

public class CustomModelInfo
{
    public CustomModelInfo()
    {
    }

    public CustomModelInfo(CustomModelInfo other)
    {
        BasedOn = other.BasedOn;
        Category = other.Category;
        Description = other.Description;
        DeviceFamily = other.DeviceFamily;
        Image = other.Image;
        UseCustomFirmwareFeed = other.UseCustomFirmwareFeed;
        Manufacturer = other.Manufacturer;
        ManufacturerId = other.ManufacturerId;
        Name = other.Name;
        SortingIndex = other.SortingIndex;
        TypeName = other.TypeName;
        UniqueId = other.UniqueId;
        Version = other.Version;
        CustomProperties = other.CustomProperties?.ToList();
        CustomInterfaces = other.CustomInterfaces?.ToList();
        IsCheckValidation = other.IsCheckValidation;
        Signature = other.Signature;
    }

    public string BasedOn { get; set; }
    public string Category { get; set; }
    public string Description { get; set; }
    public CustomModelFamily DeviceFamily { get; set; }
    public CustomModelImage Image { get; set; }
    public bool UseCustomFirmwareFeed { get; set; }
    public string Manufacturer { get; set; }
    public string ManufacturerId { get; set; }
    public string Name { get; set; }
    public string SortingIndex { get; set; }
    public string TypeName { get; set; }
    public string UniqueId { get; set; }
    public int? Version { get; set; }
    public List<PropertyInfo> CustomProperties { get; set; }
    public List<InterfaceInfo> CustomInterfaces { get; set; }
    public bool IsCheckValidation { get; set; }
    public string Signature { get; set; }

    // The parts take the model's version.
    public void UpdateChildsVersions()
    {
        if (DeviceFamily != null)
            DeviceFamily.Version = Version;
    }
}

public class CustomModelFamily
{
    public string Description { get; set; }
    public string GUID { get; set; }
    public DspType DspType { get; set; }
    public List<MemorySlotInfo> MemorySlots { get; set; }
    public int? Version { get; set; }
}

public class CustomModelImage
{
    public string IsRackable { get; set; }
    public string RackSlots { get; set; }
}

public class MemorySlotInfo
{
    public MemoryTypeEnum MemoryType { get; set; }
    public int PresetSlots { get; set; }
}

public class PropertyInfo
{
    public string Name { get; set; }
    public object Value { get; set; }
}

public class InterfaceInfo
{
    public string IdKey { get; set; }
}
