using System.Windows.Controls;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.Views
{
	/// <summary>
	/// Interaction logic for NewModel.xaml
	/// </summary>
	public partial class NewModel : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the NewModel class.
		/// </summary>
		public NewModel()
		{
			InitializeComponent();
		}
	}
}
