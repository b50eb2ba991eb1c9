// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.DSP4.Commands.PreOutputEqualizerStruct.Set (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Audio.Common.DSP4;
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.DSP4.Commands.PreOutputEqualizerStruct.Set;

public class SetPreOutputFIREnable : Command
{
    public SetPreOutputFIREnable(PresetNumberEnum preset, byte[] data)
    {
        Preset = preset;
        Data = data;
    }

    public PresetNumberEnum Preset { get; }
    public byte[] Data { get; }
}

public class SetPreOutEqGain : Command
{
    public SetPreOutEqGain(PresetNumberEnum preset, double gain)
    {
        Preset = preset;
        Gain = gain;
    }

    public PresetNumberEnum Preset { get; }
    public double Gain { get; }
}
