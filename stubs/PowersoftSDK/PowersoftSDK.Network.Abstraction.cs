// Stand-in for the vendor SDK namespace PowersoftSDK.Network.Abstraction, which can't be had: the amplifier links, only the members this project calls.
using System;
using System.Net;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Network.EventArguments;

namespace PowersoftSDK.Network.Abstraction;

public abstract class LinkManager
{
    protected LinkManager(string uniqueId) { UniqueId = uniqueId; }
    public string UniqueId { get; }
    public bool IsStarted { get; private set; }
    public event EventHandler<LinkManagerStartedEventArgs> Started;
    public event EventHandler<LinkManagerStoppedEventArgs> Stopped;
    public event EventHandler<DataSentEventArgs> DataSent;

    public void Start()
    {
        if (IsStarted) return;
        IsStarted = true;
        Started?.Invoke(this, new LinkManagerStartedEventArgs(this));
    }

    public void Stop()
    {
        if (!IsStarted) return;
        IsStarted = false;
        Stopped?.Invoke(this, new LinkManagerStoppedEventArgs(this));
    }

    public override string ToString() => UniqueId;
}

public interface IEthernetLinkManager
{
    IPEndPoint LocalEndPoint { get; }
}

// One choice of the network list: an adapter address, a serial port, or All.
public class NICDetails
{
    public static NICDetails All => new(string.Empty, "All", string.Empty, NICState.Inactive, NICType.undefined);

    public NICDetails(string id, string name, string ip, NICState status, NICType type)
    {
        ID = id;
        Name = name;
        IP = ip;
        Status = status;
        Type = type;
    }

    public string ID { get; set; }
    public string Name { get; }
    public string IP { get; }
    public NICState Status { get; set; }
    public NICType Type { get; }
}
