/*
 * Loads markup with only Back and Next buttons over an empty grid, the same layout as the
 * custom-model-only pane, and adds nothing beyond initialisation.
 */
using System.Windows;
using System.Windows.Controls;


using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using PowersoftSDK.WebSDK.OEM;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.Views
{
    /// <summary>
    /// Interaction logic for InitializationSelectionTTM.xaml
    /// </summary>
    public partial class InitializationSelectionTTM : UserControl
    {
        #region Ctor

        public InitializationSelectionTTM()
        {
            InitializeComponent();
        }

        #endregion
    }
}
