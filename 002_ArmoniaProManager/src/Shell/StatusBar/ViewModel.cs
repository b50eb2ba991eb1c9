/*
 * Builds the MEF-exported status bar with one group holding the download-status item resolved from
 * the IoC container. When that item raises OnDone it is removed from the group, and the emptied
 * group is then dropped from Groups if it is the only group left.
 */
using ArmoniaProManager.Shell.StatusBar.DownloadStatus;
using Caliburn.Micro;
using PowersoftSDK.UI.StatusBar;
using PowersoftSDK.UI.ViewModels.StatusBar;
using System;
using System.ComponentModel.Composition;
using System.Windows;

namespace ArmoniaProManager.Shell.StatusBar
{
    [Export(typeof(IStatusBar))]
    public class ViewModel : PowersoftSDK.UI.ViewModels.StatusBar.StatusBar
    {
        public ViewModel()
            : base(new Guid("9DE52908-8618-4194-A811-6B3FD1CC51A9"))
        {
            m_group = new StatusBarItemGroup();
            var item = IoC.Get<DownloadStatus.ViewModel>();
            item.OnDone += new EventHandler(DownloadStatusViewModel_OnDone);
            m_group.Items.Add(item);
            Groups.Add(m_group);
        }

        StatusBarItemGroup m_group;

        void DownloadStatusViewModel_OnDone(object sender, EventArgs e)
        {
            m_group.Items.Remove(sender as IStatusBarItem);
            refreshGroups();
        }

        void refreshGroups()
        {
            if(m_group.Items.Count > 0)
                return;

            // With other groups present, the empty group stays in Groups.
            if (Groups.Count == 1)
                Groups.Remove(m_group);
        }
    }
}
