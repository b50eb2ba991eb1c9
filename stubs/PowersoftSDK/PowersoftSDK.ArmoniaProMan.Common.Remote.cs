// Stand-in for the vendor SDK namespace PowersoftSDK.ArmoniaProMan.Common.Remote, which can't be had: only the members this project calls.
namespace PowersoftSDK.ArmoniaProMan.Common.Remote;

public enum RequestResponseID { INIT_DSP, INIT_DSP_RESPONSE }

public class BaseRequest
{
    public RequestResponseID ID { get; set; }
    public string Tag { get; set; }
    public virtual bool ValidateRequest() => true;
}

public class BaseResponse
{
    public RequestResponseID ID { get; set; }
    public string Tag { get; set; }
    public int Result { get; set; }
    public string Message { get; set; }
}

public interface IRemoteControllerManager { void Send(BaseResponse msg); }
