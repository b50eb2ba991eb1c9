// Stand-in for the vendor SDK namespace PowersoftSDK.WebSDK.OEM.Enums, which can't be had: only the members this project calls.
namespace PowersoftSDK.WebSDK.OEM.Enums;

public enum Device { None, OMNIA, VIDEOMOD, AUDIOMOD, FLEXA }

public enum UserOptions
{
    OPTION_FLEXA_APP,
    OPTION_HELLOFRIEND_APP,
    OPTION_MOD_APP,
    OPTION_PRISMA_APP,
    OPTION_REMOTECONTROL_APP,
}
