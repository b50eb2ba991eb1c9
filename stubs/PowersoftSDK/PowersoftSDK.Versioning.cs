// Stand-in for the vendor SDK namespace PowersoftSDK.Versioning, which can't be had: only the members this project calls.
namespace PowersoftSDK.Versioning;

public enum VersionType { Ripple, Alpha, RC, Release, Beta }

public static class VersionHandler
{
    public static VersionType Type { get; set; } = VersionType.Release;
}
