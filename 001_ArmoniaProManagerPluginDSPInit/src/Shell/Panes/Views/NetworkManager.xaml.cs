/*
 * Loads a single list view named NetworkInterfaces inside a grid.
 */
using System.Windows.Controls;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.Views
{
	/// <summary>
	/// Interaction logic for NetworkManager.xaml
	/// </summary>
	public partial class NetworkManager : UserControl
	{
		public NetworkManager()
		{
			InitializeComponent();
		}
	}
}
