/*
 * Code-behind for the root shell pane view; its constructor only loads the XAML markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace ArmoniaProManager.Plugin.DSPInit.RootShell
{
    /// <summary>
    /// Interaction logic for RootShellPaneView.xaml
    /// </summary>
    public partial class RootShellPaneView : UserControl
    {
        public RootShellPaneView()
        {
            InitializeComponent();
        }
    }
}
