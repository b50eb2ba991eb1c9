// Stand-in for the vendor SDK namespace PowersoftSDK.WebSDK.OAuth.Interfaces, which can't be had: sign-in contracts, only the members this project calls.
using System;
using System.Threading;
using System.Threading.Tasks;
using PowersoftSDK.WebSDK.OAuth.Responses;

namespace PowersoftSDK.WebSDK.OAuth.Interfaces;

public interface ILoginManager
{
    UserInfo LoggedUserInfo { get; }
    event EventHandler LoginFailed;
    Task Login(bool interactive, CancellationToken cancellationToken);
}

public interface ILoggedUserProvider { bool IsLoggedIn { get; } }
