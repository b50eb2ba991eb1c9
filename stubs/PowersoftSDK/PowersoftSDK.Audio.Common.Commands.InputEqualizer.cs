// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.Commands.InputEqualizer (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Audio.Common.DSP4;
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.Commands.InputEqualizer;

public class SetFilterEnable : Command
{
    public SetFilterEnable(DSPChannelIdentifier channel, uint filter, bool enable)
    {
        Channel = channel;
        Filter = filter;
        Enable = enable;
    }

    public DSPChannelIdentifier Channel { get; }
    public uint Filter { get; }
    public bool Enable { get; }
}

public class SetGain : Command
{
    public SetGain(DSPChannelIdentifier channel, double gain)
    {
        Channel = channel;
        Gain = gain;
    }

    public DSPChannelIdentifier Channel { get; }
    public double Gain { get; }
}

public class SetDelay : Command
{
    public SetDelay(DSPChannelIdentifier channel, double delay)
    {
        Channel = channel;
        Delay = delay;
    }

    public DSPChannelIdentifier Channel { get; }
    public double Delay { get; }
}
