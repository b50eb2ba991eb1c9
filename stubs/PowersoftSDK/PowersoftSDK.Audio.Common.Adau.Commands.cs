// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.Adau.Commands (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.Adau.Commands;

/// <summary>
/// Each class only stores its constructor arguments in get-only properties, with no range checks
/// and nothing sent, except SetPresetLoadCommand, whose CrcVerified is also settable, starts false
/// and is never set by this stub. SetDiscoveryString and SetVendorString here take a module id,
/// unlike their namesakes in the DSP4 commands.
/// </summary>
public class SetCmdLedBlinkCommand : Command
{
    public SetCmdLedBlinkCommand(int speed, bool enable)
    {
        Speed = speed;
        Enable = enable;
    }

    public int Speed { get; }
    public bool Enable { get; }
}

public class SetDiscoveryString : Command
{
    public SetDiscoveryString(uint moduleId, string discoveryString)
    {
        ModuleId = moduleId;
        DiscoveryString = discoveryString;
    }

    public uint ModuleId { get; }
    public string DiscoveryString { get; }
}

public class SetVendorString : Command
{
    public SetVendorString(uint moduleId, string vendorString)
    {
        ModuleId = moduleId;
        VendorString = vendorString;
    }

    public uint ModuleId { get; }
    public string VendorString { get; }
}

public class SetDeviceNameCommand : Command
{
    public SetDeviceNameCommand(string name)
    {
        Name = name;
    }

    public string Name { get; }
}

public class SetPresetLoadProtection : Command
{
    public SetPresetLoadProtection(uint moduleId, byte[] protection)
    {
        ModuleId = moduleId;
        Protection = protection;
    }

    public uint ModuleId { get; }
    public byte[] Protection { get; }
}

public class SetActivePresetCommand : Command
{
    public SetActivePresetCommand(uint moduleId, byte presetNo)
    {
        ModuleId = moduleId;
        PresetNo = presetNo;
    }

    public uint ModuleId { get; }
    public byte PresetNo { get; }
}

public class SetPresetLoadCommand : Command
{
    public SetPresetLoadCommand(uint moduleId, byte presetNo, byte[] data, bool checkCrc, bool store, bool activate, bool lockLoad)
    {
        ModuleId = moduleId;
        PresetNo = presetNo;
        Data = data;
        CheckCrc = checkCrc;
        Store = store;
        Activate = activate;
        LockLoad = lockLoad;
    }

    public uint ModuleId { get; }
    public byte PresetNo { get; }
    public byte[] Data { get; }
    public bool CheckCrc { get; }
    public bool Store { get; }
    public bool Activate { get; }
    public bool LockLoad { get; }
    public bool CrcVerified { get; set; }
}

public class SetSlotLockingCommand : Command
{
    public SetSlotLockingCommand(string password, ushort slotLocking)
    {
        Password = password;
        SlotLocking = slotLocking;
    }

    public string Password { get; }
    public ushort SlotLocking { get; }
}

public class SetMuteCommand : Command
{
    public SetMuteCommand(uint moduleId, bool mute)
    {
        ModuleId = moduleId;
        Mute = mute;
    }

    public uint ModuleId { get; }
    public bool Mute { get; }
}

public class SetCustomParameter : Command
{
    public SetCustomParameter(uint moduleId, int offset, int size, int value)
    {
        ModuleId = moduleId;
        Offset = offset;
        Size = size;
        Value = value;
    }

    public uint ModuleId { get; }
    public int Offset { get; }
    public int Size { get; }
    public int Value { get; }
}

public class SetCustomParameters : Command
{
    public SetCustomParameters(uint moduleId, PowersoftSDK.Audio.Common.Adau.CustomParameters parameters)
    {
        ModuleId = moduleId;
        Parameters = parameters;
    }

    public uint ModuleId { get; }
    public PowersoftSDK.Audio.Common.Adau.CustomParameters Parameters { get; }
}

public class UpdateFirmwareCommand : Command
{
    public UpdateFirmwareCommand(byte[] data, uint moduleId)
    {
        Data = data;
        ModuleId = moduleId;
    }

    public byte[] Data { get; }
    public uint ModuleId { get; }
}
