// Stand-in for the vendor SDK namespace PowersoftSDK.Network.Abstraction.Serial, which can't be had: the amplifier serial link, only the members this project calls.
namespace PowersoftSDK.Network.Abstraction.Serial;

public class SerialLinkManager : LinkManager
{
    public SerialLinkManager(string portName) : base(portName) { }
    public string PortName => UniqueId;
}
