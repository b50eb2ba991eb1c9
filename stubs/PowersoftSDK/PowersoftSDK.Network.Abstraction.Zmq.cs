// Stand-in for the vendor SDK namespace PowersoftSDK.Network.Abstraction.Zmq, which can't be had: the amplifier ZMQ link, only the members this project calls.
using System.Net;

namespace PowersoftSDK.Network.Abstraction.Zmq;

public class ZmqLinkManager : LinkManager, IEthernetLinkManager
{
    public ZmqLinkManager(IPEndPoint localEndPoint, int remotePort, IPAddress subnetMask, string macAddress) : base(localEndPoint.ToString())
    {
        LocalEndPoint = localEndPoint; RemotePort = remotePort; SubnetMask = subnetMask; MacAddress = macAddress;
    }
    public IPEndPoint LocalEndPoint { get; }
    public int RemotePort { get; }
    public IPAddress SubnetMask { get; }
    public string MacAddress { get; }
}
