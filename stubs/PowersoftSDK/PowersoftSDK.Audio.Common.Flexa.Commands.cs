// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.Flexa.Commands (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.Flexa.Commands;

public class Blink : Command
{
}
