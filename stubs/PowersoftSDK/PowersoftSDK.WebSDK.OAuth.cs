// Stand-in for sign-in (the vendor SDK namespace PowersoftSDK.WebSDK.OAuth), which can't be had: it signs in the account a run gives it, and no other.
using System.Threading;
using System.Threading.Tasks;
using PowersoftSDK.WebSDK.OAuth.Responses;
using PowersoftSDK.WebSDK.OEM.Models;

namespace PowersoftSDK.WebSDK.OAuth;

public class SignInService
{
    public static SignInService Istance { get; } = new();
    public UserInfo Account { get; set; }
    public OemWorkspace Workspace { get; set; }
    public Task<UserInfo> SignInAsync(bool interactive, CancellationToken cancellationToken) => Task.FromResult(cancellationToken.IsCancellationRequested ? null : Account);
}
