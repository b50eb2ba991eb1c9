// Stand-in for the vendor SDK namespace PowersoftSDK.Network.Helpers.WIZnet (serial-to-network adapters on the network), which can't be had: only the members this project calls.
using System;
using System.Collections.Concurrent;

namespace PowersoftSDK.Network.Helpers.WIZnet;

public static class WIZnetManager
{
    public static ConcurrentDictionary<string, Models.WIZnet> WiznetDevices { get; } = new();

    public static event EventHandler<Models.WIZnet> OnWiznetUpdated;

    // Asks the adapters to announce themselves; those known are announced again.
    public static void Discovery(bool clear)
    {
        if (clear)
            WiznetDevices.Clear();
        foreach (var device in WiznetDevices.Values)
            OnWiznetUpdated?.Invoke(null, device);
    }
}
