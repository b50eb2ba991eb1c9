// Stand-in for the vendor SDK namespace PowersoftSDK.UI.Views.SplashScreen, which can't be had: the splash view, drawn by nothing here.
using System.Windows.Controls;

namespace PowersoftSDK.UI.Views.SplashScreen;

public class SplashScreen : UserControl { }
