// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Entities, which can't be had: the amplifier system, only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using PowersoftSDK.Entities;
using PowersoftSDK.Entities.Interfaces;
using PowersoftSDK.Network;
using PowersoftSDK.Plugins;

namespace PowersoftSDK.Audio.Entities;

public interface IAudioPluginHost : IPluginHost { AudioSystem AudioSystem { get; } }

public class AudioSystem : BaseEntitySystem
{
    public AudioSystem(TimeSpan minProbeDelay, TimeSpan minInvokeDelay, int prioritiesCount, int unhandledThreshold)
    {
        MinProbeDelay = minProbeDelay;
        MinInvokeDelay = minInvokeDelay;
        PrioritiesCount = prioritiesCount;
        UnhandledThreshold = unhandledThreshold;
    }

    public TimeSpan MinProbeDelay { get; }
    public TimeSpan MinInvokeDelay { get; }
    public int PrioritiesCount { get; }
    public int UnhandledThreshold { get; }
    public EntityModelManager ModelManager { get; } = new();
    public CommunicationManager CommunicationManager { get; } = new();
    public IModificationManager ModificationManager { get; } = new ModificationManager();
    public IReadOnlyList<RemoteEntity> RemoteEntities => CommunicationManager.RemoteEntities;
    public IReadOnlyList<IEntityModel> Models => ModelManager.Models;
    public bool ProbeIsPaused { get; set; }

    // Creates the entity of a remote device from its model and links it to that device.
    public bool AddAndLinkEntity(string linkId, ref RemoteableEntity entity)
    {
        var remote = RemoteEntities.FirstOrDefault(r => r.UniqueId == linkId);
        var model = remote?.Model ?? (remote == null ? null : ModelManager.GetModel(remote.ModelId));
        if (model?.CreateEntity(Guid.NewGuid()) is not RemoteableEntity created)
            return false;
        created.Link(remote);
        AddEntity(created);
        entity = created;
        return true;
    }

    public void Clear()
    {
        foreach (var entity in Entities)
            RemoveEntity(entity);
    }

    public void Reset()
    {
        Clear();
        ProbeIsPaused = false;
    }
}

public enum NICState
{
    Inactive,
    Active,
}

public enum NICType
{
    undefined,
    UDP,
    Serial,
}
