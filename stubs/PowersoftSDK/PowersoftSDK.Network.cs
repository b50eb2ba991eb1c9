// Stand-in for the vendor SDK namespace PowersoftSDK.Network, which can't be had: the amplifier link layer, only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using PowersoftSDK.Collections.Threading;
using PowersoftSDK.Entities;
using PowersoftSDK.Network.Abstraction;
using PowersoftSDK.Network.EventArguments;

namespace PowersoftSDK.Network;

public class Command
{
}

public class Operation
{
    public Operation(Command command)
    {
        Command = command;
    }

    public Command Command { get; }
}

// A device reached over the network; for now it keeps the commands it is given.
public class RemoteEntity
{
    public string UniqueId { get; set; } = Guid.NewGuid().ToString();
    public string Name { get; set; }
    public IEntityModel Model { get; set; }
    public string ModelId { get; set; }
    public string CommunicationId { get; set; }
    public bool IsConnected { get; set; }
    public List<Command> SentCommands { get; } = new();

    public event EventHandler<RemoteEntityConnectedEventArgs> Connected;
    public event EventHandler<RemoteEntityDisconnectedEventArgs> Disconnected;
    public event EventHandler<OperationInvokedEventArgs> OperationInvoked;

    public void Execute(Command command) => SentCommands.Add(command);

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
