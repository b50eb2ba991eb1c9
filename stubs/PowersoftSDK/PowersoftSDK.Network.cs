// Stand-in for the vendor SDK namespace PowersoftSDK.Network, which can't be had: the amplifier link layer and the amplifiers on this machine's network, only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using IPALProtocol.Commands;
using IPALProtocol.Operations;
using PowersoftSDK.Audio.Common.Operations;
using PowersoftSDK.Audio.Protocols.Flexa.Messages.Incoming;
using PowersoftSDK.Collections.Threading;
using PowersoftSDK.Entities;
using PowersoftSDK.Network.Abstraction;
using PowersoftSDK.Network.Abstraction.Udp;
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

// An amplifier on this machine's network (the device stand-in): it answers discovery on the links that reach its address,
// keeps in order all that reaches it (commands, shell lines, uploads as local file -> remote path) and refuses what Refuse picks.
public sealed class Amplifier : IDisposable
{
    private static readonly List<Amplifier> s_network = new();

    public Amplifier()
    {
        lock (s_network) s_network.Add(this);
    }

    internal static List<Amplifier> OnNetwork { get { lock (s_network) return s_network.ToList(); } }

    public IPAddress Address { get; set; } = IPAddress.Loopback;
    public string UniqueId { get; set; } = Guid.NewGuid().ToString();
    public string ModelId { get; set; }
    public string FirmwareVersionString { get; set; }
    public DspType DspType { get; set; }
    public string DiscoveryString { get; set; } = string.Empty;
    public string VendorString { get; set; } = string.Empty;
    public string Serial { get; set; }
    public string ManufacturerId { get; set; } = string.Empty;
    public bool Dante { get; set; }
    public Predicate<object> Refuse { get; set; } = _ => false;
    public List<object> Received { get; } = new();

    internal static Amplifier At(string address) => OnNetwork.FirstOrDefault(a => a.Address.ToString() == address);

    // Keeps what reached the amplifier; false when it refuses it.
    internal bool Take(object item)
    {
        lock (Received) Received.Add(item);
        return !Refuse(item);
    }

    // The operation the amplifier answers a command with: a spare-area header tells whether it is valid, a refused command is rejected.
    internal Operation Answer(Command command)
    {
        var accepted = !Refuse(command);
        if (command is GetSpareAreaValidationHeaderCommand)
            return new GetSpareAreaValidationHeaderOperation(command, accepted);
        if (!accepted)
            return new ReportReject(command);
        return command is BaseAggregatedCommand aggregated ? new AggregatedOperation(command, aggregated.Commands.Select(Answer)) : new Operation(command);
    }

    public void Dispose()
    {
        lock (s_network) s_network.Remove(this);
    }
}

// A device reached over the network: the commands it is given go to its amplifier, whose answers come back as OperationInvoked.
public class RemoteEntity
{
    private const int RoundTrip = 10; // ms from a command to its answer on the link
    private bool m_isConnected;

    public string UniqueId { get; set; } = Guid.NewGuid().ToString();
    public string Name { get; set; }
    public IEntityModel Model { get; set; }
    public string ModelId { get; set; }
    public string CommunicationId { get; set; }
    public object CommunicationAddress { get; set; }
    public string FirmwareVersionString { get; set; }
    internal Amplifier Device { get; set; }

    public bool IsConnected
    {
        get => m_isConnected;
        set
        {
            if (m_isConnected == value) return;
            m_isConnected = value;
            if (value) Connected?.Invoke(this, new RemoteEntityConnectedEventArgs(this));
            else Disconnected?.Invoke(this, new RemoteEntityDisconnectedEventArgs(this));
        }
    }

    public event EventHandler<RemoteEntityConnectedEventArgs> Connected;
    public event EventHandler<RemoteEntityDisconnectedEventArgs> Disconnected;
    public event EventHandler<OperationInvokedEventArgs> OperationInvoked;

    public void Execute(Command command)
    {
        var device = Device;
        if (device == null) return;
        device.Take(command);
        Task.Delay(RoundTrip).ContinueWith(_ => OperationInvoked?.Invoke(this, new OperationInvokedEventArgs(device.Answer(command))));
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

    // Asks the network who is there: each amplifier a started UDP link reaches answers with its discovery information, found first when new.
    public void Discovery()
    {
        if (!IsStarted) return;
        foreach (var amplifier in Amplifier.OnNetwork)
        {
            var link = m_linkManagers.Values.OfType<UdpLinkManager>().FirstOrDefault(l => l.IsStarted && reaches(l, amplifier.Address));
            if (link == null) continue;
            RemoteEntity entity;
            bool found;
            lock (m_remoteEntities)
            {
                entity = m_remoteEntities.FirstOrDefault(e => e.Device == amplifier);
                if (found = entity == null)
                    m_remoteEntities.Add(entity = new RemoteEntity
                    {
                        UniqueId = amplifier.UniqueId, ModelId = amplifier.ModelId, FirmwareVersionString = amplifier.FirmwareVersionString, Device = amplifier,
                        CommunicationId = string.Format("UDP_{0}:{1}", amplifier.Address, link.RemotePort), CommunicationAddress = amplifier.Address,
                    });
            }
            entity.IsConnected = true;
            if (found) RemoteEntityFound?.Invoke(this, new RemoteEntityFoundEventArgs(entity));
            MessageReceived?.Invoke(this, new IncomingMessageReceivedEventArgs(link, entity, new GetDiscoveryInfoResponse
            {
                DspModel = amplifier.DspType, DiscoveryString = amplifier.DiscoveryString, VendorString = amplifier.VendorString,
                PowersoftSerial = amplifier.Serial, ManufacturerId = amplifier.ManufacturerId, DanteBoardAvailability = amplifier.Dante,
            }));
        }
    }

    private static bool reaches(UdpLinkManager link, IPAddress address)
    {
        var local = link.LocalEndPoint.Address.GetAddressBytes();
        var remote = address.GetAddressBytes();
        var mask = link.SubnetMask?.GetAddressBytes();
        return mask != null && local.Length == remote.Length && mask.Length == local.Length && Enumerable.Range(0, local.Length).All(i => (local[i] & mask[i]) == (remote[i] & mask[i]));
    }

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
