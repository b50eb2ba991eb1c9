// Stand-in for the vendor SDK namespace PowersoftSDK.SpeakerPreset, which can't be had: the multi-way speaker preset file, read as key=value lines; only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace PowersoftSDK.SpeakerPreset;

public class SpeakerConfiguration
{
    public SpeakerConfiguration(IReadOnlyDictionary<string, string> values) { Values = values; }
    public IReadOnlyDictionary<string, string> Values { get; }
}

public class SpeakerV2Reader : IDisposable
{
    private readonly StreamReader m_reader;

    public SpeakerV2Reader(string path, bool leaveOpen) { m_reader = File.Exists(path) ? new StreamReader(path) : null; }

    public bool TryRead(out Dictionary<string, string> values)
    {
        values = new Dictionary<string, string>();
        for (var line = m_reader?.ReadLine(); line != null; line = m_reader.ReadLine())
        {
            var separator = line.IndexOf('=');
            if (separator > 0) values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
        }
        return values.Count > 0;
    }

    public void Dispose() => m_reader?.Dispose();
}

public static class SpeakerV2Helper
{
    public static SpeakerConfiguration DictionaryToSpeakerConfiguration(Dictionary<string, string> values) => values == null ? null : new SpeakerConfiguration(values);
}
