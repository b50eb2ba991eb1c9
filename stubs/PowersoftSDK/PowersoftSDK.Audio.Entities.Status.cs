// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Entities.Status, which can't be had: only the members this project calls.
using System.Collections.Generic;

namespace PowersoftSDK.Audio.Entities.Status;

public class BaseStatus
{
    public Dictionary<string, object> Registry { get; set; } = new();
}

public class AudioSystemStatusEntity
{
    public string ModelId { get; set; }
    public BaseStatus Status { get; set; } = new();
    public List<BaseStatus> ChildrenStatus { get; set; } = new();
}

public enum BaseStatusData
{
    OK,
    Invalid,
}
