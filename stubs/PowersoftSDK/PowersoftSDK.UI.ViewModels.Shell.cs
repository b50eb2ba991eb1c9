// Stand-in for the vendor SDK namespace PowersoftSDK.UI.ViewModels.Shell, which can't be had: the main window's view model base, only the members this project calls.
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Armonia.UI.Menu;
using Caliburn.Micro;
using PowersoftSDK.ArmoniaProMan.Common.Interfaces;
using PowersoftSDK.ArmoniaProMan.Common.Remote;
using PowersoftSDK.Events;
using PowersoftSDK.UI.Options;
using PowersoftSDK.UI.Shell;
using PowersoftSDK.UI.StatusBar;
using PowersoftSDK.UI.WizardShell;
using PowersoftSDK.WebSDK.OAuth.Interfaces;

namespace PowersoftSDK.UI.ViewModels.Shell;

public class LocalizableConductor<T> : Conductor<T> where T : class
{
    public new class Collection
    {
        // Conducts its items one at a time, stepping forwards and backwards through them.
        public class TwoWaySequential : Conductor<T>.Collection.OneActive
        {
            public void MoveToNextItem()
            {
                var index = Items.IndexOf(ActiveItem);
                if (index + 1 < Items.Count)
                    ActivateItem(Items[index + 1]);
            }

            public void MoveToPreviousItem()
            {
                var index = Items.IndexOf(ActiveItem);
                if (index > 0)
                    ActivateItem(Items[index - 1]);
            }
        }
    }
}

// The wizard browser of the shell: it conducts the root panes of the plug-ins, which stand in it as its items.
public class WizardShellBrowser : LocalizableConductor<IWizardShellPane>.Collection.TwoWaySequential
{
    public IObservableCollection<IWizardShellPane> Roots => Items;
}

public class Shell : Screen, IShell
{
    private bool m_showBlur;
    private bool m_disableUserInteraction;
    private IRemoteControllerManager m_remoteControllerManager;

    public Shell(IMenu menu, IStatusBar statusBar, IOptionsPane optionsPane)
    {
        Menu = menu;
        StatusBar = statusBar;
        OptionsPane = optionsPane;
        Browser = new WizardShellBrowser { Parent = this };
    }

    public IMenu Menu { get; }
    public IStatusBar StatusBar { get; }
    public IOptionsPane OptionsPane { get; }
    public WizardShellBrowser Browser { get; }

    [Import(AllowDefault = true)]
    public ILoggedUserProvider LoggedUserProvider { get; set; }

    public bool ShowBlur
    {
        get => m_showBlur;
        set { m_showBlur = value; NotifyOfPropertyChange(() => ShowBlur); }
    }

    private string m_message;

    public string Message
    {
        get => m_message;
        set { m_message = value; NotifyOfPropertyChange(() => Message); }
    }

    public bool DisableUserInteraction
    {
        get => m_disableUserInteraction;
        set { m_disableUserInteraction = value; NotifyOfPropertyChange(() => DisableUserInteraction); }
    }

    protected virtual void InitializeMenu() { }

    public virtual void SetShellCaption(string value) => DisplayName = value;

    public virtual bool ManageRemoteMessage(IRemoteControllerManager manager, BaseRequest request, string json)
    {
        var target = Browser.Roots.OfType<ISupportRemoteControl>().FirstOrDefault(r => r.RequestsManaged.Contains(request.ID));
        if (target == null || !target.ValidateRequest(request.ID, json, out var typedRequest)) return false;
        m_remoteControllerManager = manager;
        if (target is ISupportRemoteResponse responder)
        {
            responder.ProcessRemoteMessageCompleted -= OnRemoteMessageCompleted;
            responder.ProcessRemoteMessageCompleted += OnRemoteMessageCompleted;
        }
        target.ProcessRemoteMessage(typedRequest);
        // The pane that takes the request is shown afresh: its wizard starts again from its first step, now in remote mode.
        if (target is IWizardShellPane pane)
        {
            Browser.DeactivateItem(pane, false);
            Browser.ActivateItem(pane);
        }
        return true;
    }

    private void OnRemoteMessageCompleted(object sender, EventArgsWrapper<BaseResponse> e) => m_remoteControllerManager?.Send(e.Value);
}
