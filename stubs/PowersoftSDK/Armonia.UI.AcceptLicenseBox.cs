// Stand-in for the vendor SDK namespace Armonia.UI.AcceptLicenseBox, which can't be had: only the members this project calls.
namespace Armonia.UI.AcceptLicenseBox;

public interface IAcceptLicenseBox { PowersoftSDK.UI.AcceptLicenseBoxReturn Result { get; } }
