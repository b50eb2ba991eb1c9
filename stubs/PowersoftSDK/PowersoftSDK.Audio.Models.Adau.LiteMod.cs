// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Models.Adau.LiteMod, which can't be had: only the members this project calls.
using System;
using PowersoftSDK.Entities;

namespace PowersoftSDK.Audio.Models.Adau.LiteMod;

public class LiteModDspL : IEntityModel
{
    public string UniqueId => "LiteModDspL";
    public string Name => "LiteMod DSP-L";
    public int EntitiesNumber => 1;
    public IDeviceFamily DeviceFamily => null;
    public IEntity CreateEntity(Guid uniqueId) => null;
}
