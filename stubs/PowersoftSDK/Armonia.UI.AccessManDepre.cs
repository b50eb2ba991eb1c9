// Stand-in for the vendor SDK namespace Armonia.UI.AccessManDepre, which can't be had: only the members this project calls.
namespace Armonia.UI.AccessManDepre;

public enum AccessManagerDeprecatedReturn { None }

public interface IAccessManagerDeprecatedBox { AccessManagerDeprecatedReturn Result { get; } }
