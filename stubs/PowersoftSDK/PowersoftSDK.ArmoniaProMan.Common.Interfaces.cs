// Stand-in for the vendor SDK namespace PowersoftSDK.ArmoniaProMan.Common.Interfaces, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using PowersoftSDK.ArmoniaProMan.Common.Remote;
using PowersoftSDK.Events;
using PowersoftSDK.Network.Abstraction;

namespace PowersoftSDK.ArmoniaProMan.Common.Interfaces;

public interface IArmoniaRelatedApplication
{
    string ArmoniaPath { get; }
    Version ArmoniaMinSupportedVersion { get; }
    bool IsFirstRun { get; }
}

public interface IAudioSystem
{
    void SetSelectedCOM(NICDetails NICId);
    void SetSelectedNIC(NICDetails NICId);
}

public interface IHostUserInfo { string UserEmail { get; set; } }

public interface IProvidePresetsDirectory { string PresetsDirectory { get; } }

public interface IBusyOperationManager
{
    bool DoingBusyOperation { get; }
    event EventHandler<bool> RaiseBusyStatus;
    int PushBusyOperation();
    int PopBusyOperation();
    void ClearStack();
}

public interface ISupportRemoteControl
{
    IEnumerable<RequestResponseID> RequestsManaged { get; }
    bool ValidateRequest(RequestResponseID requestType, string json, out BaseRequest request);
    void ProcessRemoteMessage(BaseRequest request);
    void UpdateResponse(int code, string message = null);
    void Send(bool completed = true);
}

public interface ISupportRemoteResponse
{
    event EventHandler<EventArgsWrapper<BaseResponse>> ProcessRemoteMessageCompleted;
}
