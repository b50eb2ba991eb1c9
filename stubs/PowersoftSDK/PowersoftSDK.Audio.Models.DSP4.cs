// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Models.DSP4, which can't be had: only the members this project calls.
using System;
using System.Text.RegularExpressions;
using PowersoftSDK.Entities;

namespace PowersoftSDK.Audio.Models.DSP4;

public class DSP4Model : IEntityModel
{
    public virtual string UniqueId => "DSP4";
    public virtual string Name => "DSP4";
    public virtual int EntitiesNumber => 1;
    public virtual IDeviceFamily DeviceFamily => null;
    public virtual IEntity CreateEntity(Guid uniqueId) => null;
}

// A DSP4 device reports "<micro version>|<sharc version>" as its firmware version.
public static class DSP4Helper
{
    public static string DecodeMicroFirmwareString(string firmwareVersionString) => part(firmwareVersionString, 0);

    public static string DecodeSharcFirmwareString(string firmwareVersionString) => part(firmwareVersionString, 1);

    private static string part(string text, int index)
    {
        var parts = (text ?? string.Empty).Split('|');
        return index < parts.Length ? parts[index].Trim() : "0.0.0.0";
    }
}
