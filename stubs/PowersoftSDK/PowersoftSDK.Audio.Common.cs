// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common, which can't be had: only the members this project calls.
using System.Linq;

namespace PowersoftSDK.Audio.Common;

public static class Utilities
{
    // A locking password is a numeric code written as text; its digits give the code.
    public static int ExtractCodeFromPassword(string password)
    {
        var digits = new string((password ?? string.Empty).Where(char.IsDigit).ToArray());
        return int.TryParse(digits, out var code) ? code : 0;
    }
}
