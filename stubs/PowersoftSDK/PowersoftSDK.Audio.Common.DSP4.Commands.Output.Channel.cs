// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.DSP4.Commands.Output.Channel (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Audio.Common.DSP4;
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.DSP4.Commands.Output.Channel;

public class SetOutputFIREnable : Command
{
    public SetOutputFIREnable(PresetNumberEnum preset, DSPChannelIdentifier channel, byte[] data)
    {
        Preset = preset;
        Channel = channel;
        Data = data;
    }

    public PresetNumberEnum Preset { get; }
    public DSPChannelIdentifier Channel { get; }
    public byte[] Data { get; }
}
