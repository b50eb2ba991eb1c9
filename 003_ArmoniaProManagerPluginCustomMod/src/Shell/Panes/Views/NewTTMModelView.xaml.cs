using System.Windows.Controls;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.Views
{
	/// <summary>
	/// Interaction logic for NewTTMModelView.xaml
	/// </summary>
	public partial class NewTTMModelView : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the NewTTMModelView class.
		/// </summary>
		public NewTTMModelView()
		{
			InitializeComponent();
		}
	}
}
