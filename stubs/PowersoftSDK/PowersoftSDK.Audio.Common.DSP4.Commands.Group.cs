// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.DSP4.Commands.Group (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.DSP4.Commands.Group;

public class DisableAllGroups : Command
{
}
