using System.Windows.Controls;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.Views
{
	/// <summary>
	/// Interaction logic for NewMezzoModelView.xaml
	/// </summary>
	public partial class NewMezzoModelView : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the NewMezzoModelView class.
		/// </summary>
		public NewMezzoModelView()
		{
			InitializeComponent();
		}
	}
}
