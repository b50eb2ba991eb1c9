// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Protocols.Flexa.Messages.Incoming (messages of the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Entities;
using PowersoftSDK.Network;
using PowersoftSDK.Network.Messages;

namespace PowersoftSDK.Audio.Protocols.Flexa.Messages.Incoming;

// The answer of a device to discovery.
public class GetDiscoveryInfoResponse : Message, IDSPModelAwareMessage, IDiscoveryStringAwareMessage, IPowersoftSerialAwareMessage
{
    public DspType DspModel { get; set; }
    public string VendorString { get; set; }
    public string DiscoveryString { get; set; }
    public string PowersoftSerial { get; set; }
    public string ManufacturerId { get; set; }
    public bool DanteBoardAvailability { get; set; }
}
