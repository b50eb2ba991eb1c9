// Stand-in for the vendor SDK namespace Armonia.UI.StatusBar, which can't be had: only the members this project calls.
namespace Armonia.UI.StatusBar;

public interface IStatusBar { }
