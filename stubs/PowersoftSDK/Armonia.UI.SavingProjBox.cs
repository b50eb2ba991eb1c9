// Stand-in for the vendor SDK namespace Armonia.UI.SavingProjBox, which can't be had: only the members this project calls.
namespace Armonia.UI.SavingProjBox;

public enum SavingProjectBoxReturn { None }

public interface ISavingProjectBox { void SetStart(bool isMoveToCloud, bool saveAsync); SavingProjectBoxReturn Result { get; } }
