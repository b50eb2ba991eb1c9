// Stand-in for the vendor SDK namespace PowersoftSDK.Entities, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using PowersoftSDK.Audio.Entities.Status;
using PowersoftSDK.Entities.Components.Generic;
using PowersoftSDK.Entities.Interfaces;
using PowersoftSDK.Network;

namespace PowersoftSDK.Entities;

public interface IEntityModel
{
    int EntitiesNumber { get; }
    string UniqueId { get; }
    string Name { get; }
    IDeviceFamily DeviceFamily { get; }
    IEntity CreateEntity(Guid uniqueId);
}

public interface IEntity
{
    Guid UniqueId { get; }
    string Name { get; set; }
}

public interface IDeviceFamily
{
    string ID { get; }
}

public interface ILockableEntity
{
    EditableProperty<string> LockPassword { get; }
}

public enum MemoryAccessEnum
{
    ReadWrite,
}

public enum MemoryTypeEnum
{
    Factory,
    User,
    EEProm,
    ListFile,
}

public enum StatusOperation
{
    New,
    SetActive,
}

public class DeviceFamilyMemorySlot
{
    public string Description { get; set; }
    public MemoryAccessEnum MemoryAccess { get; set; }
    public MemoryTypeEnum MemoryType { get; set; }
    public int NumberOfPresets { get; set; }
}

public abstract class DeviceFamily : IDeviceFamily
{
    protected bool m_HandlesSinglePresetLocking;

    protected DeviceFamily(string id)
    {
        ID = id;
    }

    public string ID { get; }
    public string Description { get; set; }
    public bool HandlesPresetLocking { get; set; }
    public abstract DeviceFamilyMemorySlot[] GetSlots();
    public abstract string OfficialProductFamily { get; }
}

public class FixSerialCommand : Command
{
    public FixSerialCommand(string serial)
    {
        Serial = serial;
    }

    public string Serial { get; }
}

public class BaseEntity : IEntity
{
    public Guid UniqueId { get; set; } = Guid.NewGuid();
    public string Name { get; set; }
    public IEntityModel Model { get; set; }
    public override string ToString() => Name ?? UniqueId.ToString();
}

// An entity kept in step with a device through a communication link.
public class RemoteableEntity : BaseEntity
{
    private RemoteEntity m_link;

    public string LinkId => m_link?.UniqueId;
    public string CommunicationId => m_link?.CommunicationId;
    public bool IsLinkActive => m_link != null && m_link.IsConnected && !IsLinkPaused;
    public bool IsLinkPaused { get; private set; }
    public bool IsBusy { get; protected set; }
    public bool IsInitializing { get; protected set; }
    public bool IsSuccesfullyInizialized { get; protected set; }

    public void Link(RemoteEntity remote)
    {
        m_link = remote;
        IsSuccesfullyInizialized = remote != null;
    }

    public void PauseCommunicationLink() => IsLinkPaused = true;

    public void ResumeCommunicationLink(bool realign, bool initialize) => IsLinkPaused = false;

    public AudioSystemStatusEntity Status { get; private set; }

    public bool SetStatusTree(AudioSystemStatusEntity status, bool checkModel, bool notify, StatusOperation operation)
    {
        Status = status;
        return status != null;
    }

    public EventHandler<DesynchronizedEventArgs> DesynchronizationHandler { get; set; }
    public event EventHandler<DesynchronizedEventArgs> Desynchronized;
    public event EventHandler<InitializationStartedEventArgs> InitializationStarted;
    public event EventHandler<InitializationFailedEventArgs> InitializationFailed;
    public event EventHandler<InitializationAbortedEventArgs> InitializationAborted;
    public event EventHandler<InitializationSucceededEventArgs> InitializationSucceeded;
    public event EventHandler<RealignStartedEventArgs> RealignStarted;
    public event EventHandler<RealignSucceededEventArgs> RealignSucceeded;
    public event EventHandler<RealignFailedEventArgs> RealignFailed;
    public event EventHandler<RealignAbortedEventArgs> RealignAborted;
    public event EventHandler<LinkUpEventArgs> LinkUp;
    public event EventHandler<LinkDownEventArgs> LinkDown;

    protected virtual void OnDesynchronized(DesynchronizedEventArgs args)
    {
        DesynchronizationHandler?.Invoke(this, args);
        Desynchronized?.Invoke(this, args);
    }
}

public class SynchronizableEntity : RemoteableEntity
{
    public void ForceSynchronization(bool local)
    {
    }
}

public class EntityModelManager
{
    private readonly List<IEntityModel> m_models = new();

    public IReadOnlyList<IEntityModel> Models { get { lock (m_models) return m_models.ToList(); } }

    public void Add(IEntityModel model)
    {
        lock (m_models) m_models.Add(model);
    }

    public IEntityModel GetModel(string uniqueId) => Models.FirstOrDefault(m => m.UniqueId == uniqueId);

    public bool TryGetModel(string uniqueId, out IEntityModel model) => (model = GetModel(uniqueId)) != null;

    // Custom models are named after the model they are based on followed by their own id.
    public IEntityModel GetCustomModelBase(string uniqueId) =>
        Models.Where(m => uniqueId != null && uniqueId.StartsWith(m.UniqueId)).OrderByDescending(m => m.UniqueId.Length).FirstOrDefault();
}

public class ModificationManager : IModificationManager { }

public abstract class BaseEntitySystem
{
    private readonly List<BaseEntity> m_entities = new();
    public IReadOnlyList<BaseEntity> Entities { get { lock (m_entities) return m_entities.ToList(); } }
    public event EventHandler<EntityAddedEventArgs> EntityAdded;
    public event EventHandler<EntityRemovedEventArgs> EntityRemoved;
    public event EventHandler<EntityUnhandledExceptionEventArgs> OperationExecuteUnhandledException;

    public void AddEntity(BaseEntity entity)
    {
        lock (m_entities) m_entities.Add(entity);
        EntityAdded?.Invoke(this, new EntityAddedEventArgs(entity));
    }

    public bool RemoveEntity(BaseEntity entity)
    {
        bool removed;
        lock (m_entities) removed = m_entities.Remove(entity);
        if (removed) EntityRemoved?.Invoke(this, new EntityRemovedEventArgs(entity));
        return removed;
    }
}

public class EntityEventArgs : EventArgs
{
    public EntityEventArgs(BaseEntity entity) { Entity = entity; }
    public BaseEntity Entity { get; }
}

public class EntityAddedEventArgs : EntityEventArgs { public EntityAddedEventArgs(BaseEntity entity) : base(entity) { } }
public class EntityRemovedEventArgs : EntityEventArgs { public EntityRemovedEventArgs(BaseEntity entity) : base(entity) { } }
public class InitializationStartedEventArgs : EntityEventArgs { public InitializationStartedEventArgs(BaseEntity entity) : base(entity) { } }
public class InitializationFailedEventArgs : EntityEventArgs { public InitializationFailedEventArgs(BaseEntity entity) : base(entity) { } }
public class InitializationAbortedEventArgs : EntityEventArgs { public InitializationAbortedEventArgs(BaseEntity entity) : base(entity) { } }
public class InitializationSucceededEventArgs : EntityEventArgs
{
    public InitializationSucceededEventArgs(BaseEntity entity) : base(entity) { }
    public bool WasDesynchronized { get; set; }
}
public class RealignStartedEventArgs : EntityEventArgs { public RealignStartedEventArgs(BaseEntity entity) : base(entity) { } }
public class RealignSucceededEventArgs : EntityEventArgs { public RealignSucceededEventArgs(BaseEntity entity) : base(entity) { } }
public class RealignAbortedEventArgs : EntityEventArgs { public RealignAbortedEventArgs(BaseEntity entity) : base(entity) { } }
public class LinkUpEventArgs : EntityEventArgs { public LinkUpEventArgs(BaseEntity entity) : base(entity) { } }
public class LinkDownEventArgs : EntityEventArgs { public LinkDownEventArgs(BaseEntity entity) : base(entity) { } }

public class RealignFailedEventArgs : EntityEventArgs
{
    public RealignFailedEventArgs(BaseEntity entity, object command) : base(entity) { Command = command; }
    public object Command { get; }
}

public class EntityUnhandledExceptionEventArgs : EntityEventArgs
{
    public EntityUnhandledExceptionEventArgs(BaseEntity entity, Exception exception) : base(entity) { Exception = exception; }
    public Exception Exception { get; }
    public bool Handled { get; set; }
}

public class DesynchronizationEntry
{
    public DesynchronizationEntry(string description, object localValue, object remoteValue) { Description = description; LocalValue = localValue; RemoteValue = remoteValue; }
    public string Description { get; }
    public object LocalValue { get; }
    public object RemoteValue { get; }
}

public class DesynchronizedEventArgs : EventArgs
{
    public DesynchronizedEventArgs(IEnumerable<DesynchronizationEntry> entries) { Entries = entries.ToList(); }
    public IReadOnlyList<DesynchronizationEntry> Entries { get; }
    public bool Handled { get; set; }
    public bool? Realign { get; set; }
}

// Each name the code uses once, with its own value.
public enum DspType
{
    Undefined,
    LOTO,
    TTM,
    Mezzo,
    Armonia,
    ArmoniaC,
    ArmoniaPlus,
    ArmoniaBridge,
    Network8,
    Network12,
    DspModule,
    ADAU,
    AUDIOMOD,
    BabyBot,
    DCellV1,
    DSPA,
    DSPB,
    DSPC,
    DSPD,
    DSPL,
    DspLinkAura8,
    EleonoraAes50,
    Evo,
    EvoSE,
    FLEXA,
    FlexaKMDanteMonoChannelAmp,
    FlexaUC6Amp,
    IPAL,
    Ipal1DSP2,
    Katana1250,
    Katana1800,
    Katana2500,
    Katana3600,
    KegasAdau,
    KegasDsp,
    Kolme,
    KolmeHoneywell,
    KolmeUsb,
    LIS200,
    LiteMod,
    M_DRIVE,
    NetWiz,
    PRISMA,
    TTMXccessMezzo,
    TTMXccessMezzoV4,
    TTMXccessSerial,
    TesseractSpeaker,
    UNKNOWN,
    Unknown,
    V2,
    V3,
    V3SE,
    VIDEOMOD,
    Vega8,
    XpowerInside,
    XpowerL1200,
    XpowerML1000,
}
