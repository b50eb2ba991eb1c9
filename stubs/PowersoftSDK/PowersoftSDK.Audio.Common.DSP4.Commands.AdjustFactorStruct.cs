// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.DSP4.Commands.AdjustFactorStruct (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Audio.Common.DSP4;
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.DSP4.Commands.AdjustFactorStruct;

/// <summary>
/// All four commands have the same shape, a channel plus one double, stored unchecked; only the
/// class chosen tells which factor is meant.
/// </summary>
public class SetAdjustCurrentScaleFactor : Command
{
    public SetAdjustCurrentScaleFactor(DSPChannelIdentifier channel, double value)
    {
        Channel = channel;
        Value = value;
    }

    public DSPChannelIdentifier Channel { get; }
    public double Value { get; }
}

public class SetAdjustOutputScaleFactor : Command
{
    public SetAdjustOutputScaleFactor(DSPChannelIdentifier channel, double value)
    {
        Channel = channel;
        Value = value;
    }

    public DSPChannelIdentifier Channel { get; }
    public double Value { get; }
}

public class SetAdjustOutputVoltageScaleFactor : Command
{
    public SetAdjustOutputVoltageScaleFactor(DSPChannelIdentifier channel, double value)
    {
        Channel = channel;
        Value = value;
    }

    public DSPChannelIdentifier Channel { get; }
    public double Value { get; }
}

public class SetAdjustOutputCapacitorValue : Command
{
    public SetAdjustOutputCapacitorValue(DSPChannelIdentifier channel, double value)
    {
        Channel = channel;
        Value = value;
    }

    public DSPChannelIdentifier Channel { get; }
    public double Value { get; }
}
