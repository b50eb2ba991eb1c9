// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Entities.Enums, which can't be had: only the members this project calls.
namespace PowersoftSDK.Audio.Entities.Enums;

public enum ProjectMode { BrandMode }

public enum SystemMode { Armonia }
