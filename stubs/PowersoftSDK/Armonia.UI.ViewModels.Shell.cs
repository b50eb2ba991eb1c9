// Stand-in for the vendor SDK namespace Armonia.UI.ViewModels.Shell, which can't be had: the Armonia view models' home, holding only its shell.
using Caliburn.Micro;

namespace Armonia.UI.ViewModels.Shell;

public class Shell : Screen { }
