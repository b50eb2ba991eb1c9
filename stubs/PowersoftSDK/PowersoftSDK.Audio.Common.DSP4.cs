// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.DSP4 (commands to the amplifier), which can't be had: only the members this project calls.

namespace PowersoftSDK.Audio.Common.DSP4;

public enum DSPChannelIdentifier : byte
{
    Channel_00 = 0,
    Channel_01 = 1,
    Channel_02 = 2,
    Channel_03 = 3,
    Channel1 = 4,
}

public enum ModuleIdentifier
{
    Module_1,
    Module_2,
}

public enum PresetNumberEnum
{
    Working,
    Alternate,
}

public enum EnumParameterType
{
    CURRENT_SCALE,
    VOLTAGE_SCALE,
    VOLTAGE_SCALE_DIVIDER,
    COMPENSATION_CAPACITOR,
    TEMPERATURE_CORRECTION,
    SOA_LIMITER_ENABLE,
    ADVANCED_SNA_CLIP_SOA,
    ADVANCED_SNA_IMAX_SOA,
    ADVANCED_SNA_HFL_SOA,
    ADVANCED_SNA_TEMP_MAX_SOA,
    ADVANCED_SNA_TEMP_LIM_SOA,
}
