// Stand-in for the vendor SDK namespace PowersoftSDK.WebSDK.OAuth.Responses, which can't be had: sign-in answers, only the members this project calls.
namespace PowersoftSDK.WebSDK.OAuth.Responses;

public class UserInfo
{
    public string UserName { get; set; }
}

public class ProjectUserInfo
{
    public string UserName { get; set; }
}
