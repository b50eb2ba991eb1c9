// Stand-in for the vendor SDK namespace IPALProtocol.Commands (commands to IPAL amplifiers), which can't be had: only the members this project calls.
using PowersoftSDK.Network;

namespace IPALProtocol.Commands;

public class GetSpareAreaValidationHeaderCommand : Command
{
}

public class EmptySpareAreaCommand : Command
{
}

public class SetNameCommand : Command
{
    public SetNameCommand(string name)
    {
        Name = name;
    }

    public string Name { get; }
}

public class SetVendorStringCommand : Command
{
    public SetVendorStringCommand(string vendorString)
    {
        VendorString = vendorString;
    }

    public string VendorString { get; }
}

public class FirmwareUpdateCommand : Command
{
    public FirmwareUpdateCommand(byte[] data, string address)
    {
        Data = data;
        Address = address;
    }

    public byte[] Data { get; }
    public string Address { get; }
}

public class SetPresetModifiedCommand : Command
{
    public SetPresetModifiedCommand(bool modified)
    {
        Modified = modified;
    }

    public bool Modified { get; }
}

public class SetCurrentPresetNameCommand : Command
{
    public SetCurrentPresetNameCommand(string name)
    {
        Name = name;
    }

    public string Name { get; }
}
