/*
 * Code-behind for two centred choice buttons that have no click handlers, so their names alone tie
 * them to view-model actions through Caliburn.Micro conventions.
 */
using System.Windows.Controls;

using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;

using PowersoftSDK.WebSDK.OEM;
using System.Windows;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.Views
{
    /// <summary>
    /// Interaction logic for InitializationType.xaml
    /// </summary>
    public partial class InitializationType : UserControl
    {
        #region Ctor

        public InitializationType()
        {
            InitializeComponent();
        }

        #endregion
    }
}
