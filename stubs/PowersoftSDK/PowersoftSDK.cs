// Stand-in for the vendor SDK namespace PowersoftSDK, which can't be had: only the members this project calls.
namespace PowersoftSDK;

public enum FirmwareUpdateType
{
    Flexa,
}
