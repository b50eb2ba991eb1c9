// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.Equalizers.Interfaces, which can't be had: only the members this project calls.
using System;

namespace PowersoftSDK.Audio.Common.Equalizers.Interfaces;

public interface ICustomCurve : IDisposable { }
