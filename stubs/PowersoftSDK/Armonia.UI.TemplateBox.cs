// Stand-in for the vendor SDK namespace Armonia.UI.TemplateBox, which can't be had: only the members this project calls.
namespace Armonia.UI.TemplateBox;

public interface ITemplateRecentBox { void SetStart(); PowersoftSDK.UI.TemplateRecentBoxReturn Result { get; } }
