// Stand-in for the vendor SDK namespace PowersoftSDK.Network.Abstraction, which can't be had: the amplifier links, only the members this project calls.
using System;
using PowersoftSDK.Network.EventArguments;

namespace PowersoftSDK.Network.Abstraction;

public abstract class LinkManager
{
    protected LinkManager(string uniqueId) { UniqueId = uniqueId; }
    public string UniqueId { get; }
    public bool IsStarted { get; private set; }
    public event EventHandler<LinkManagerStartedEventArgs> Started;
    public event EventHandler<LinkManagerStoppedEventArgs> Stopped;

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

public class NICDetails
{
    public string ID { get; set; }
}
