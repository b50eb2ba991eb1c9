// Stand-in for the vendor SDK namespace PowersoftSDK.Audio, which can't be had: only the members this project calls.
namespace PowersoftSDK.Audio;

public enum ChannelIdentifier
{
    Channel_01,
}
