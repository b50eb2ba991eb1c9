// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.DSP4.Commands.Input (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.DSP4.Commands.Input;

/// <summary>
/// Each command stores its arguments unchecked and names no channel; DisableAllFilters carries no
/// data at all.
/// </summary>
public class SetInputAuxDelay : Command
{
    public SetInputAuxDelay(double delay)
    {
        Delay = delay;
    }

    public double Delay { get; }
}

public class SetInputMuteAndPolarity : Command
{
    public SetInputMuteAndPolarity(bool mute, bool polarityReversed)
    {
        Mute = mute;
        PolarityReversed = polarityReversed;
    }

    public bool Mute { get; }
    public bool PolarityReversed { get; }
}

public class SetInputPinkNoiseEnable : Command
{
    public SetInputPinkNoiseEnable(bool enable)
    {
        Enable = enable;
    }

    public bool Enable { get; }
}

public class SetInputPinkNoiseLevel : Command
{
    public SetInputPinkNoiseLevel(double level)
    {
        Level = level;
    }

    public double Level { get; }
}

public class SetInputLatencyCompensation : Command
{
    public SetInputLatencyCompensation(bool enable)
    {
        Enable = enable;
    }

    public bool Enable { get; }
}

public class DisableAllFilters : Command
{
}
