/*
 * Loads two named content controls side by side above MovingBack and MoveNext buttons.
 */
using System.Windows.Controls;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.Views
{
	/// <summary>
	/// Interaction logic for RemoteEntities.xaml
	/// </summary>
	public partial class RemoteEntities : UserControl
	{
		public RemoteEntities()
		{
			InitializeComponent();
		}
	}
}
