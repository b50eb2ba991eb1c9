// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.Adau.Operations (answers of the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.Adau.Operations;

public class UpdateDiscoveryInfo : Operation
{
    public UpdateDiscoveryInfo(Command command, string discoveryString) : base(command)
    {
        DiscoveryString = discoveryString;
    }

    public string DiscoveryString { get; }
}
