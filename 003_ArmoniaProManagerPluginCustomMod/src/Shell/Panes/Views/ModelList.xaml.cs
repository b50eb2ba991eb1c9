using System.Windows.Controls;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.Views
{
	/// <summary>
	/// Interaction logic for ModelList.xaml
	/// </summary>
	public partial class ModelList : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the ModelList class.
		/// </summary>
		public ModelList()
		{
			InitializeComponent();
		}
	}
}
