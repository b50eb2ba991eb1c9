// Stand-in for the vendor SDK namespace PowersoftSDK.UI.Views.Shell, which can't be had: the main window's view, drawn by nothing here.
using System.Windows.Controls;

namespace PowersoftSDK.UI.Views.Shell;

public class Shell : UserControl { }
