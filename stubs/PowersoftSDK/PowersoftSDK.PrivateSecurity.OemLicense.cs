// Stand-in for the vendor SDK namespace PowersoftSDK.PrivateSecurity.OemLicense, which can't be had: only the members this project calls.
using Newtonsoft.Json;

namespace PowersoftSDK.PrivateSecurity.OemLicense;

public static class ProtectionHelper
{
    public static string SerializeData(object data) => JsonConvert.SerializeObject(data);
}
