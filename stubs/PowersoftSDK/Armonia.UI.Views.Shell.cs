// Stand-in for the vendor SDK namespace Armonia.UI.Views.Shell, which can't be had: the Armonia views' home, holding only its shell view.
using System.Windows.Controls;

namespace Armonia.UI.Views.Shell;

public class Shell : UserControl { }
