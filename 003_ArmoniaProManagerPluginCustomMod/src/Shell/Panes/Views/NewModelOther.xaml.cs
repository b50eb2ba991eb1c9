using System.Windows.Controls;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.Views
{
	/// <summary>
	/// Interaction logic for NewModelOther.xaml
	/// </summary>
	public partial class NewModelOther : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the NewModelOther class.
		/// </summary>
		public NewModelOther()
		{
			InitializeComponent();
		}
	}
}
