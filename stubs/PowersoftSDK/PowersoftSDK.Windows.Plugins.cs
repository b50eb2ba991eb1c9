// Stand-in for the vendor SDK namespace PowersoftSDK.Windows.Plugins, which can't be had: only the members this project calls.
using PowersoftSDK.Plugins;

namespace PowersoftSDK.Windows.Plugins;

public abstract class WPFPlugin : Plugin { protected WPFPlugin(IPluginHost host) : base(host) { } }
