/*
 * Exports through MEF a download-status bar item whose only addition is the fixed GUID passed to
 * its base.
 */
using System;
using System.ComponentModel.Composition;
using PowersoftSDK.UI.ViewModels.StatusBar;
namespace ArmoniaProManager.Shell.StatusBar.DownloadStatus
{
    [Export]
    public class ViewModel : DownloadStatusBarItem
    {
        public ViewModel() : base(new Guid("CECA06AF-87AB-40DD-94E2-FC467C778FCC"))
        {

        }
    }
}
