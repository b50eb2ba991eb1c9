/*
 * Loads a list view of visible devices with a Discovery button docked below it.
 */
using System.Windows.Controls;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.Views
{
	/// <summary>
	/// Interaction logic for DiscoveryManager.xaml
	/// </summary>
	public partial class DiscoveryManager : UserControl
    {
        public DiscoveryManager()
        {
            InitializeComponent();
        }
    }
}
