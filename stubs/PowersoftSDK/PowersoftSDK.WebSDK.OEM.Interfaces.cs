// Stand-in for the vendor SDK namespace PowersoftSDK.WebSDK.OEM.Interfaces, which can't be had: cloud and sign-in contracts, only the members this project calls.
using System;
using PowersoftSDK.WebSDK.OEM.Enums;
using PowersoftSDK.WebSDK.OEM.Models;
using PowersoftSDK.WebSDK.OEM.Models.CompaniesAggregations;

namespace PowersoftSDK.WebSDK.OEM.Interfaces;

public interface IOemLoginManager
{
    OemWorkspace CurrentWorkspace { get; }
    event EventHandler<BusinessCompanyUserRole> WorkspaceChanged;
}

public interface ICloudDataManager
{
    event EventHandler<object> OnDesync;
    event EventHandler OnSyncStarted;
    event EventHandler OnSyncCompleted;
    void Sync();
    bool SecurityCheck(Device device, string serial);
    bool CanIManageSomeoneElseDsp(Device targetDsp, string discoveryInfo);
}

public interface ICloudDataManagerEx { event EventHandler<int> OnSyncStep; }

public interface IOfflineConnectionManager { event EventHandler<bool> OnConnectionStatusChanged; }
