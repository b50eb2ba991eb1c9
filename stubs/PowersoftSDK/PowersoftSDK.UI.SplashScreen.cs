// Stand-in for the vendor SDK namespace PowersoftSDK.UI.SplashScreen, which can't be had: only the members this project calls.
using Caliburn.Micro;

namespace PowersoftSDK.UI.SplashScreen;

public interface ISplashScreen : IScreen { }
