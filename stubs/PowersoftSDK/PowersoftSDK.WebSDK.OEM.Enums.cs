// Stand-in for the vendor SDK namespace PowersoftSDK.WebSDK.OEM.Enums, which can't be had: only the members this project calls.
namespace PowersoftSDK.WebSDK.OEM.Enums;

public enum OemDevice { None, OMNIA, VIDEOMOD, AUDIOMOD, FLEXA }
