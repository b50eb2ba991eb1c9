// Stand-in for the vendor SDK namespace Armonia.UI.OfflineObjFinder, which can't be had: only the members this project calls.
namespace Armonia.UI.OfflineObjFinder;

public interface IOfflineObjectFinder { PowersoftSDK.UI.OfflineObjFinderMode Mode { get; set; } }
