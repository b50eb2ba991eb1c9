// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.DSP4.Commands.LitemodSoa (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.DSP4.Commands.LitemodSoa;

/// <summary>
/// Each command holds one value, an enable flag or a double, stored as given with no range check.
/// </summary>
public class SetLitemodSoaEnable : Command
{
    public SetLitemodSoaEnable(bool enable)
    {
        Enable = enable;
    }

    public bool Enable { get; }
}

public class SetLitemodSoaClipLimiter : Command
{
    public SetLitemodSoaClipLimiter(double value)
    {
        Value = value;
    }

    public double Value { get; }
}

public class SetLitemodSoaCurrentLimiter : Command
{
    public SetLitemodSoaCurrentLimiter(double value)
    {
        Value = value;
    }

    public double Value { get; }
}

public class SetLitemodSoaHiFreqLimiterTh : Command
{
    public SetLitemodSoaHiFreqLimiterTh(double value)
    {
        Value = value;
    }

    public double Value { get; }
}

public class SetLitemodSoaTempLimiterMax : Command
{
    public SetLitemodSoaTempLimiterMax(double value)
    {
        Value = value;
    }

    public double Value { get; }
}

public class SetLitemodSoaTempLimiterLimit : Command
{
    public SetLitemodSoaTempLimiterLimit(double value)
    {
        Value = value;
    }

    public double Value { get; }
}
