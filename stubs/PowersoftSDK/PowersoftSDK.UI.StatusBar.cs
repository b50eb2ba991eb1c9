// Stand-in for the vendor SDK namespace PowersoftSDK.UI.StatusBar, which can't be had: only the members this project calls.
namespace PowersoftSDK.UI.StatusBar;

public interface IStatusBar { }

public interface IStatusBarItem { }
