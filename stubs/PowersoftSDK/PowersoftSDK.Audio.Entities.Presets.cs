// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Entities.Presets, which can't be had: only the members this project calls.
using System;
using System.Text;
using PowersoftSDK.Audio.Entities.Status;
using PowersoftSDK.Entities;

namespace PowersoftSDK.Audio.Entities.Presets;

// One preset slot of a device memory.
public class PresetEntry
{
    public int DeviceFamilyId { get; set; }
    public MemoryTypeEnum MemoryType { get; set; }
    public byte Id { get; set; }
    public string Name { get; set; }
    public bool IsEmpty { get; set; }
    public bool IsEditable { get; set; }
    public int Password { get; set; }
    public AudioSystemStatusEntity Status { get; private set; }

    public void Load(string name, AudioSystemStatusEntity status)
    {
        Name = name;
        Status = status;
        IsEmpty = status == null;
    }

    // Writes the name as ASCII into the preset binary, length bytes from offset.
    public static void UpdatePresetName(byte[] data, string name, int offset, int length)
    {
        var bytes = Encoding.ASCII.GetBytes(name);
        Array.Clear(data, offset, length);
        Array.Copy(bytes, 0, data, offset, Math.Min(bytes.Length, length));
    }
}
