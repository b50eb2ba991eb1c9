// Stand-in for the vendor SDK namespace IPALCommon.ProtocolData, which can't be had: only the members this project calls.
using System.Linq;

namespace IPALCommon.ProtocolData;

public static class IPALSerial
{
    // An IPAL serial number is six digits.
    public static bool IsValid(string serial) => serial != null && serial.Length == 6 && serial.All(char.IsDigit);
}
