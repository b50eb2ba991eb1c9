// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.Adau, which can't be had: only the members this project calls.
using System.Collections.Generic;

namespace PowersoftSDK.Audio.Common.Adau;

// The custom parameters of an ADAU module by offset; the defaults are none overridden.
public class CustomParameters
{
    public Dictionary<int, int> Values { get; } = new();

    public void SetDefaultParameters() => Values.Clear();
}
