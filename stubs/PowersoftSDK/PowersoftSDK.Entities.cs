// Stand-in for the vendor SDK namespace PowersoftSDK.Entities, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using PowersoftSDK.Entities.Interfaces;

namespace PowersoftSDK.Entities;

public interface IEntityModel { int EntitiesNumber { get; } }

public class BaseEntity
{
    public Guid UniqueId { get; set; } = Guid.NewGuid();
    public string Name { get; set; }
    public IEntityModel Model { get; set; }
    public override string ToString() => Name ?? UniqueId.ToString();
}

public class RemoteableEntity : BaseEntity
{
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

public class EntityModelManager { }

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
public class InitializationSucceededEventArgs : EntityEventArgs { public InitializationSucceededEventArgs(BaseEntity entity) : base(entity) { } }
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

public enum DspType
{
    Undefined,
    LOTO,
    TTM,
    Mezzo,
    Flexa,
    Armonia,
    ArmoniaC,
    ArmoniaPlus,
    ArmoniaBridge,
    Network8,
    Network12,
    DspModule,
}
