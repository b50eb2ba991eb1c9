// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Models.Flexa.Helpers, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using PowersoftSDK.Entities;

namespace PowersoftSDK.Audio.Models.Flexa.Helpers;

public static class SpeakersConfigurationHelper
{
    // Bridges two ways: the first drives both.
    public static bool Bridge(Flexa flexa, int masterWay, int slaveWay)
    {
        if (masterWay < 0 || slaveWay >= flexa.Ways.Count || masterWay == slaveWay)
            return false;
        flexa.Ways[masterWay].State.EditableState = WayState.BridgeMaster;
        flexa.Ways[slaveWay].State.EditableState = WayState.BridgeSlave;
        return true;
    }
}

public static class SnapshotHelper
{
    // Writes the entity's values as a snapshot file: a name line, then one "key;value" line each.
    public static bool CreateSnapshot(Flexa flexa, string path, string name, bool compress)
    {
        try
        {
            var registry = flexa.GetStatusTree(name, StatusOperation.New).Status.Registry;
            File.WriteAllLines(path, new[] { "#" + name }.Concat(registry.Select(p => p.Key + ";" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
            return true;
        }
        catch (IOException)
        {
            return false;
        }
    }
}

public class PresetData
{
    public string Identifier { get; set; }
}

public static class PresetProvider
{
    // The speaker presets of a library folder, one per file.
    public static IEnumerable<PresetData> LoadPresetDataFromDir(string directory) =>
        Directory.Exists(directory) ? Directory.GetFiles(directory).Select(f => new PresetData { Identifier = Path.GetFileName(f) }).ToList() : new List<PresetData>();
}

public static class HttpHelper
{
    // Posts the file to the amplifier at the URL's address, which keeps it (local file, URL path); false when no amplifier is there or it refuses it.
    public static bool HttpUploadFile(string url, string file, string paramName, string contentType, NameValueCollection parameters, int timeout, object state)
    {
        var uri = new Uri(url);
        return File.Exists(file) && Network.Amplifier.At(uri.Host) is { } amplifier && amplifier.Take(new KeyValuePair<string, string>(file, uri.AbsolutePath));
    }
}
