// Stand-in for the vendor SDK namespace PowersoftSDK.Network.Messages (messages of the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Entities;

namespace PowersoftSDK.Network.Messages;

public interface IDSPModelAwareMessage
{
    DspType DspModel { get; }
    string VendorString { get; }
}

public interface IDiscoveryStringAwareMessage
{
    string DiscoveryString { get; }
}

public interface IPowersoftSerialAwareMessage
{
    string PowersoftSerial { get; }
}
