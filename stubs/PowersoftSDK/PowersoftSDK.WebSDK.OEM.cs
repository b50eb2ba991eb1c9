// Stand-in for the cloud service (the vendor SDK namespace PowersoftSDK.WebSDK.OEM), which can't be had: nothing to sync, and every licence question refused.
using System;
using PowersoftSDK.WebSDK.OEM.Enums;

namespace PowersoftSDK.WebSDK.OEM;

public class CloudService
{
    public static CloudService Istance { get; } = new();
    public event EventHandler<object> Desync;
    public event EventHandler SyncStarted;
    public event EventHandler<int> SyncStep;
    public event EventHandler SyncCompleted;
    public event EventHandler<bool> ConnectionStatusChanged;

    public void Sync()
    {
        SyncStarted?.Invoke(this, EventArgs.Empty);
        SyncStep?.Invoke(this, 100);
        SyncCompleted?.Invoke(this, EventArgs.Empty);
    }

    public bool SecurityCheck(Device device, string serial) => false;
    public bool CanIManageSomeoneElseDsp(Device targetDsp, string discoveryInfo) => false;
}
