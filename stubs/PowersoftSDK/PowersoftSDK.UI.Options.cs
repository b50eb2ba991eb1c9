// Stand-in for the vendor SDK namespace PowersoftSDK.UI.Options, which can't be had: only the members this project calls.
namespace PowersoftSDK.UI.Options;

public interface IOptionsPane { }
