// Stand-in for the vendor SDK namespace PowersoftSDK.Network.Extensions, which can't be had: only the members this project calls.
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace PowersoftSDK.Network.Extensions;

public static class NetworkExtensions
{
    public static string ToString(this PhysicalAddress address, string separator) =>
        string.Join(separator, address.GetAddressBytes().Select(b => b.ToString("x2")));

    public static string ToInfoString(this NetworkInterface adapter) =>
        $"{adapter.Name} ({adapter.Description}), {adapter.NetworkInterfaceType}, {adapter.OperationalStatus}, MAC {adapter.GetPhysicalAddress().ToString(":")}, IPv4 " +
        string.Join(", ", adapter.GetIPProperties().UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Select(a => $"{a.Address}/{a.IPv4Mask}"));
}
