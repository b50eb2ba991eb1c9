/*
 * Code-behind for the DoInitialization view; its constructor only loads the XAML markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.Views
{
    /// <summary>
    /// Interaction logic for DoInitialization.xaml
    /// </summary>
    public partial class DoInitialization : UserControl
    {
        public DoInitialization()
        {
            InitializeComponent();
        }
    }
}
