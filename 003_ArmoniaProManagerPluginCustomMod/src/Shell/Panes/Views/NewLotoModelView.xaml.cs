using System.Windows.Controls;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.Views
{
	/// <summary>
	/// Interaction logic for NewLotoModelView.xaml
	/// </summary>
	public partial class NewLotoModelView : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the NewLotoModelView class.
		/// </summary>
		public NewLotoModelView()
		{
			InitializeComponent();
		}
	}
}
