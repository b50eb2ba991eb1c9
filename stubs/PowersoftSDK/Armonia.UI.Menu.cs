// Stand-in for the vendor SDK namespace Armonia.UI.Menu, which can't be had: only the members this project calls.
namespace Armonia.UI.Menu;

public interface IMenu { }

public interface IMenuItem { }
