// Stand-in for the vendor SDK namespace Armonia.UI.Options, which can't be had: only the members this project calls.
namespace Armonia.UI.Options;

public interface IOptionsPane { }
