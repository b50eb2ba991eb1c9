// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Entities, which can't be had: the amplifier system, only the members this project calls.
using System;
using System.Collections.Generic;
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
}
