// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.Adau.Commands (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.Adau.Commands;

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
