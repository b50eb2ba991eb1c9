/*
 * Code-behind for a pane whose markup holds only Back and Next buttons above an empty grid; it
 * loads that markup and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;


using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using PowersoftSDK.WebSDK.OEM;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.Views
{
    /// <summary>
    /// Interaction logic for InitializationSelectionCustomModelOnly.xaml
    /// </summary>
    public partial class InitializationSelectionCustomModelOnly : UserControl
    {
        #region Ctor

        public InitializationSelectionCustomModelOnly()
        {
            // Must run first so the named buttons exist.
            InitializeComponent();
        }

        #endregion
    }
}
