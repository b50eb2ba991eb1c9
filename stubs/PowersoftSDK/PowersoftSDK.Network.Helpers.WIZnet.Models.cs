// Stand-in for the vendor SDK namespace PowersoftSDK.Network.Helpers.WIZnet.Models, which can't be had: only the members this project calls.
using System.Net;
using System.Net.NetworkInformation;

namespace PowersoftSDK.Network.Helpers.WIZnet.Models;

public class WIZnet
{
    public IPAddress IpAddress { get; set; }
    public PhysicalAddress MacAddress { get; set; }
}
