/*
 * Declares three modes, SAME, PROGRESSIVE and REGRESSIVE, with default values 0, 1 and 2.
 */
using System;

namespace ArmoniaProManager.Plugin.DSPInit.Converter
{
    public enum NumberToListMode
    {
        SAME,
        PROGRESSIVE,
        REGRESSIVE
    }
}
