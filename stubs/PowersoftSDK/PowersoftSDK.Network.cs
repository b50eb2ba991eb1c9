// Stand-in for the vendor SDK namespace PowersoftSDK.Network, which can't be had: the amplifier link layer, only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using PowersoftSDK.Collections.Threading;
using PowersoftSDK.Entities;
using PowersoftSDK.Network.Abstraction;
using PowersoftSDK.Network.EventArguments;

namespace PowersoftSDK.Network;

// A request to a device; the answer comes back as an Operation that names it.
public class Command
{
    private static int s_lastId;

    public Command()
    {
        CommandId = Interlocked.Increment(ref s_lastId);
    }

    public int CommandId { get; }
}

public class Operation
{
    public Operation(Command command)
    {
        Command = command;
    }

    public Command Command { get; }
}

// Commands sent as one.
public abstract class BaseAggregatedCommand : Command
{
    protected BaseAggregatedCommand(Command[] commands)
    {
        Commands = commands;
    }

    public Command[] Commands { get; }
}

public class AggregatedCommand : BaseAggregatedCommand
{
    public AggregatedCommand(params Command[] commands) : base(commands)
    {
    }
}

public class AggregatedOperation : Operation
{
    public AggregatedOperation(Command command, IEnumerable<Operation> operations) : base(command)
    {
        Operations = operations.ToList();
    }

    public List<Operation> Operations { get; }

    public IEnumerable<Operation> GetAllSubOperations(bool recursive)
    {
        foreach (var operation in Operations)
        {
            yield return operation;
            if (recursive && operation is AggregatedOperation aggregated)
                foreach (var sub in aggregated.GetAllSubOperations(true))
                    yield return sub;
        }
    }
}

// A device reached over the network; for now it keeps the commands it is given.
public class RemoteEntity
{
    public string UniqueId { get; set; } = Guid.NewGuid().ToString();
    public string Name { get; set; }
    public IEntityModel Model { get; set; }
    public string ModelId { get; set; }
    public string CommunicationId { get; set; }
    public object CommunicationAddress { get; set; }
    public string FirmwareVersionString { get; set; }
    public bool IsConnected { get; set; }
    public List<Command> SentCommands { get; } = new();

    public event EventHandler<RemoteEntityConnectedEventArgs> Connected;
    public event EventHandler<RemoteEntityDisconnectedEventArgs> Disconnected;
    public event EventHandler<OperationInvokedEventArgs> OperationInvoked;

    public void Execute(Command command)
    {
        lock (SentCommands)
            SentCommands.Add(command);
    }

    public void ExecuteAsync(Command command) => Execute(command);

    // Sends the command and waits up to timeout milliseconds for the operation that answers it.
    public bool ExecuteSync(Command command, int timeout, out Operation operation)
    {
        Operation answer = null;
        using var answered = new ManualResetEventSlim(false);
        EventHandler<OperationInvokedEventArgs> handler = (s, e) =>
        {
            if (e.Operation?.Command != command)
                return;
            answer = e.Operation;
            answered.Set();
        };
        OperationInvoked += handler;
        try
        {
            Execute(command);
            answered.Wait(timeout);
        }
        finally
        {
            OperationInvoked -= handler;
        }
        operation = answer;
        return answer != null;
    }

    public bool TryUpdateModelId(string modelId)
    {
        if (string.IsNullOrEmpty(modelId))
            return false;
        ModelId = modelId;
        return true;
    }

    public override string ToString() => Name ?? UniqueId;
}

public class ProtocolManager { }

public class CommunicationManager
{
    private readonly ThreadSafeObservableDictionary<string, LinkManager> m_linkManagers = new();
    private readonly List<RemoteEntity> m_remoteEntities = new();

    public ProtocolManager ProtocolManager { get; } = new();
    public IThreadSafeReadOnlyDictionary<string, LinkManager> LinkManagers => m_linkManagers;
    public IReadOnlyList<RemoteEntity> RemoteEntities { get { lock (m_remoteEntities) return m_remoteEntities.ToList(); } }
    public bool IsStarted { get; private set; } = true;

    public event EventHandler<LinkManagerAddedEventArgs> LinkManagerAdded;
    public event EventHandler<LinkManagerRemovedEventArgs> LinkManagerRemoved;
    public event EventHandler<RemoteEntityFoundEventArgs> RemoteEntityFound;
    public event EventHandler<RemoteEntityRemovedEventArgs> RemoteEntityRemoved;
    public event EventHandler<ReceiveBufferFlushedEventArgs> BufferFlushed;
    public event EventHandler<InvalidMessageReceivedEventArgs> InvalidMessageReceived;
    public event EventHandler<IncomingMessageReceivedEventArgs> MessageReceived;
    public event EventHandler<OutgoingMessageSentEventArgs> MessageSent;
    public event EventHandler<OutgoingMessageSendFailedEventArgs> MessageSendFailed;
    public event EventHandler<MessageIgnoredEventArgs> MessageIgnored;
    public event EventHandler<MessageDiscardedEventArgs> MessageDiscarded;
    public event EventHandler<UntraslatableMessageReceivedEventArgs> UntranslatableMessageReceived;
    public event EventHandler<RequestMessageTimedOutEventArgs> RequestMessageTimedOut;
    public event EventHandler<RequestMessageFailedEventArgs> RequestMessageFailed;

    public void AddLinkManager(LinkManager manager)
    {
        if (!m_linkManagers.TryAdd(manager.UniqueId, manager)) return;
        LinkManagerAdded?.Invoke(this, new LinkManagerAddedEventArgs(manager));
        if (IsStarted) manager.Start();
    }

    public void RemoveLinkManager(LinkManager manager)
    {
        if (!m_linkManagers.TryRemove(manager.UniqueId, out _)) return;
        manager.Stop();
        LinkManagerRemoved?.Invoke(this, new LinkManagerRemovedEventArgs(manager));
    }

    public void Start()
    {
        IsStarted = true;
        foreach (var manager in m_linkManagers.Values) manager.Start();
    }

    public void Stop()
    {
        IsStarted = false;
        foreach (var manager in m_linkManagers.Values) manager.Stop();
    }

    public void RemoveRemoteEntity(string uniqueId, bool unknownState)
    {
        RemoteEntity entity;
        lock (m_remoteEntities)
        {
            entity = m_remoteEntities.FirstOrDefault(e => e.UniqueId == uniqueId);
            if (entity != null) m_remoteEntities.Remove(entity);
        }
        if (entity != null) RemoteEntityRemoved?.Invoke(this, new RemoteEntityRemovedEventArgs(entity));
    }

    // Asks the network who is there: the entities already known are announced again.
    public void Discovery() => Discovery(RemoteEntities.ToList());

    public void Discovery(List<RemoteEntity> entities)
    {
        if (!IsStarted) return;
        foreach (var entity in entities)
        {
            lock (m_remoteEntities)
                if (!m_remoteEntities.Contains(entity)) m_remoteEntities.Add(entity);
            RemoteEntityFound?.Invoke(this, new RemoteEntityFoundEventArgs(entity));
        }
    }

    public bool TryUpdateRemoteEntityUniqueId(RemoteEntity entity, string uniqueId)
    {
        lock (m_remoteEntities)
        {
            if (string.IsNullOrEmpty(uniqueId) || m_remoteEntities.Any(e => e != entity && e.UniqueId == uniqueId)) return false;
            entity.UniqueId = uniqueId;
            return true;
        }
    }
}

public class NetworkDiscoveryHelper
{
    public enum DiscoveryOptions { NicOnlyDhcp }
    private static NetworkDiscoveryHelper m_istance;
    public static NetworkDiscoveryHelper Istance => m_istance ??= new NetworkDiscoveryHelper();
    public DiscoveryOptions Options { get; set; }
}

public static class NetworkInterfaceHelper
{
    public static NetworkInterface[] GetAllNetworkInterfaces() => NetworkInterface.GetAllNetworkInterfaces();
}

public class Message
{
    public int MessageId { get; set; }
}

public interface IHaveMacAddress
{
    string MacAddress { get; }
}
