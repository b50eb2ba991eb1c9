// Stand-in for the vendor SDK namespace Armonia.UI.AccessManagerLogin, which can't be had: only the members this project calls.
namespace Armonia.UI.AccessManagerLogin;

public interface IAccessManagerLoginBox { }
