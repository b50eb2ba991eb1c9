/*
 * Code-behind that loads a pane with Back and Next buttons and one combo box; under name-based
 * binding, renaming that combo box cuts any view-model link.
 */
using System.Windows;
using System.Windows.Controls;


using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using PowersoftSDK.WebSDK.OEM;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.Views
{
    /// <summary>
    /// Interaction logic for InitializationSelectionLoto.xaml
    /// </summary>
    public partial class InitializationSelectionLoto : UserControl
    {
        #region Ctor

        public InitializationSelectionLoto()
        {
            // Creates the named controls.
            InitializeComponent();
        }

        #endregion
    }
}
