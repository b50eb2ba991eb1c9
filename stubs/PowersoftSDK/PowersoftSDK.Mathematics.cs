// Stand-in for the vendor SDK namespace PowersoftSDK.Mathematics, which can't be had: only the members this project calls.
using System;

namespace PowersoftSDK.Mathematics;

public static class ConversionHelper
{
    // 0 dBu is the voltage that gives 1 mW into 600 ohms.
    private static readonly double s_dbuReference = Math.Sqrt(0.6);

    public static double DbToLinear(double db) => Math.Pow(10, db / 20);

    public static double DbuVToLinear(double dbu) => s_dbuReference * DbToLinear(dbu);

    public static double LinearVToDbu(double volts) => 20 * Math.Log10(volts / s_dbuReference);
}
