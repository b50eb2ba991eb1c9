// Stand-in for the vendor SDK namespace PowersoftSDK.UI.Shell, which can't be had: only the members this project calls.
using Caliburn.Micro;

namespace PowersoftSDK.UI.Shell;

public interface IShell : IScreen
{
    bool ShowBlur { get; set; }
    bool DisableUserInteraction { get; set; }
}
