// Stand-in for the vendor SDK namespace PowersoftSDK.Network.Abstraction.Udp, which can't be had: the amplifier UDP link, only the members this project calls.
using System.Net;

namespace PowersoftSDK.Network.Abstraction.Udp;

public class UdpLinkManager : LinkManager, IEthernetLinkManager
{
    public UdpLinkManager(IPEndPoint localEndPoint, int remotePort, IPAddress subnetMask, string macAddress) : base(localEndPoint.ToString())
    {
        LocalEndPoint = localEndPoint; RemotePort = remotePort; SubnetMask = subnetMask; MacAddress = macAddress;
    }
    public IPEndPoint LocalEndPoint { get; }
    public int RemotePort { get; }
    public IPAddress SubnetMask { get; }
    public string MacAddress { get; }
}
