/*
 * Code-behind that only loads its markup and holds no logic of its own; each control carries an
 * x:Name that Caliburn.Micro conventions match to view-model members.
 */
using System.Windows;
using System.Windows.Controls;


using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using PowersoftSDK.WebSDK.OEM;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.Views
{
    /// <summary>
    /// Interaction logic for InitializationSelection.xaml
    /// </summary>
    public partial class InitializationSelection : UserControl
    {
        #region Ctor

        public InitializationSelection()
        {
            // Must run first so the named controls exist before anything reads them.
            InitializeComponent();
        }

        #endregion
    }
}
