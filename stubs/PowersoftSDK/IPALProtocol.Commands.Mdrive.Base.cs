// Stand-in for the vendor SDK namespace IPALProtocol.Commands.Mdrive.Base (commands to M-Drive amplifiers), which can't be had: only the members this project calls.
using PowersoftSDK.Audio;
using PowersoftSDK.Network;

namespace IPALProtocol.Commands.Mdrive.Base;

public enum MutePriority
{
    User,
}

public class SetIpalMute : Command
{
    public SetIpalMute(ChannelIdentifier channel, bool mute, MutePriority priority)
    {
        Channel = channel;
        Mute = mute;
        Priority = priority;
    }

    public ChannelIdentifier Channel { get; }
    public bool Mute { get; }
    public MutePriority Priority { get; }
}
