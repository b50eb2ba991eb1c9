// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.Commands.Raw (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.Commands.Raw;

// A region of a device memory map.
public class RawMemoryArea
{
    public RawMemoryArea(int address, int size)
    {
        Address = address;
        Size = size;
    }

    public int Address { get; }
    public int Size { get; }
}

public class WriteRawByteArrayArea : Command
{
    public WriteRawByteArrayArea(byte[] data, RawMemoryArea area)
    {
        Data = data;
        Area = area;
    }

    public byte[] Data { get; }
    public RawMemoryArea Area { get; }
}

public class WriteRawStringArea : Command
{
    public WriteRawStringArea(string text, RawMemoryArea area)
    {
        Text = text;
        Area = area;
    }

    public string Text { get; }
    public RawMemoryArea Area { get; }
}

public class WriteRawByteArea : Command
{
    public WriteRawByteArea(byte data, RawMemoryArea area)
    {
        Data = data;
        Area = area;
    }

    public byte Data { get; }
    public RawMemoryArea Area { get; }
}
