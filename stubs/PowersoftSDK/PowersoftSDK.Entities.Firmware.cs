// Stand-in for the vendor SDK namespace PowersoftSDK.Entities.Firmware, which can't be had: only the members this project calls.
using System;
using System.Text.RegularExpressions;

namespace PowersoftSDK.Entities.Firmware;

// A firmware version: the numbers, plus the tag that may follow them in a device's version string.
public class FirmwareVersion : IComparable<FirmwareVersion>
{
    public static readonly FirmwareVersion Empty = new(new Version(0, 0, 0, 0), null);

    public FirmwareVersion(Version version, string tag)
    {
        Version = version;
        Tag = tag;
    }

    public Version Version { get; }
    public string Tag { get; }

    public static bool TryParse(string text, out FirmwareVersion version)
    {
        version = null;
        var match = Regex.Match(text ?? string.Empty, @"\d+(\.\d+){1,3}");
        if (!match.Success || !Version.TryParse(match.Value, out var parsed))
            return false;
        var tag = text.Substring(match.Index + match.Length).Trim(' ', '-', '_');
        version = new FirmwareVersion(parsed, tag.Length == 0 ? null : tag);
        return true;
    }

    public static FirmwareVersion Parse(string text) => TryParse(text, out var version) ? version : throw new FormatException(text);

    public int CompareTo(FirmwareVersion other) => other is null ? 1 : normalized(Version).CompareTo(normalized(other.Version));

    private static Version normalized(Version v) => new(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));

    public override bool Equals(object obj) => obj is FirmwareVersion other && CompareTo(other) == 0 && Tag == other.Tag;
    public override int GetHashCode() => normalized(Version).GetHashCode();
    public override string ToString() => Tag == null ? Version.ToString() : Version + " " + Tag;

    public static bool operator ==(FirmwareVersion a, FirmwareVersion b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(FirmwareVersion a, FirmwareVersion b) => !(a == b);
    public static bool operator <(FirmwareVersion a, FirmwareVersion b) => Compare(a, b) < 0;
    public static bool operator >(FirmwareVersion a, FirmwareVersion b) => Compare(a, b) > 0;
    public static bool operator <=(FirmwareVersion a, FirmwareVersion b) => Compare(a, b) <= 0;
    public static bool operator >=(FirmwareVersion a, FirmwareVersion b) => Compare(a, b) >= 0;

    private static int Compare(FirmwareVersion a, FirmwareVersion b) => a is null ? (b is null ? 0 : -1) : a.CompareTo(b);
}

public static class FirmwareVersionHelper
{
    // A device reports its version as text; the model is not needed to read the numbers in this stand-in.
    public static FirmwareVersion GetFirmwareVersion(string firmwareVersionString, IEntityModel model) =>
        FirmwareVersion.TryParse(firmwareVersionString, out var version) ? version : FirmwareVersion.Empty;
}
