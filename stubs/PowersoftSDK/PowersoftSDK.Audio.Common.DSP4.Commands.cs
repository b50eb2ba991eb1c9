// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.DSP4.Commands (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.DSP4.Commands;

/// <summary>
/// Each command stores its arguments unchecked; the empty ones carry no data. Note the argument
/// orders: SavePresetData takes memory before slot, while LoadPresetAndReadValues takes slot before
/// memory.
/// </summary>
public class SetDiscoveryString : Command
{
    public SetDiscoveryString(string discoveryString)
    {
        DiscoveryString = discoveryString;
    }

    public string DiscoveryString { get; }
}

public class SetVendorString : Command
{
    public SetVendorString(string vendorString)
    {
        VendorString = vendorString;
    }

    public string VendorString { get; }
}

public class SetName : Command
{
    public SetName(string name)
    {
        Name = name;
    }

    public string Name { get; }
}

public class SetCopyPresetCommand : Command
{
    public SetCopyPresetCommand(byte source, byte destination)
    {
        Source = source;
        Destination = destination;
    }

    public byte Source { get; }
    public byte Destination { get; }
}

public class UpdateFirmware : Command
{
    public UpdateFirmware(byte[] data, string version)
    {
        Data = data;
        Version = version;
    }

    public byte[] Data { get; }
    public string Version { get; }
}

public class IdentifyDevice : Command
{
}

public class GetMacAddress : Command
{
}

public class SavePresetData : Command
{
    public SavePresetData(byte memory, byte slot, byte index, bool isEditable, string name, bool isLocked, int password)
    {
        Memory = memory;
        Slot = slot;
        Index = index;
        IsEditable = isEditable;
        Name = name;
        IsLocked = isLocked;
        Password = password;
    }

    public byte Memory { get; }
    public byte Slot { get; }
    public byte Index { get; }
    public bool IsEditable { get; }
    public string Name { get; }
    public bool IsLocked { get; }
    public int Password { get; }
}

public class LoadPresetAndReadValues : Command
{
    public LoadPresetAndReadValues(byte slot, byte memory)
    {
        Slot = slot;
        Memory = memory;
    }

    public byte Slot { get; }
    public byte Memory { get; }
}
