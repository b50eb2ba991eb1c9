using System.Windows.Controls;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.RootShell
{
	/// <summary>
	/// Interaction logic for RootShellPaneView.xaml
	/// </summary>
	public partial class RootShellPaneView : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the RootShellPaneView class.
		/// </summary>
		public RootShellPaneView()
		{
			InitializeComponent();
		}
	}
}
