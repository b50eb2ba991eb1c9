// Stand-in for the vendor SDK namespace Armonia.UI.AutoUpdateBox, which can't be had: only the members this project calls.
namespace Armonia.UI.AutoUpdateBox;

public interface IAutoUpdateMessageBox { PowersoftSDK.UI.AutoUpdateMessageBoxResult Result { get; } }
