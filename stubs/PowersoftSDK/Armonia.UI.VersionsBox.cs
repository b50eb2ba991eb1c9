// Stand-in for the vendor SDK namespace Armonia.UI.VersionsBox, which can't be had: only the members this project calls.
namespace Armonia.UI.VersionsBox;

public enum ProjectVersionsBoxReturn { None }

public interface IProjectVersionsBox { void SetStart(bool newVersion); ProjectVersionsBoxReturn Result { get; } }
