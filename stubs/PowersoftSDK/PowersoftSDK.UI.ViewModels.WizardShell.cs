// Stand-in for the vendor SDK namespace PowersoftSDK.UI.ViewModels.WizardShell, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using PowersoftSDK.MVVM.Windows;
using PowersoftSDK.UI.WizardShell;

namespace PowersoftSDK.UI.ViewModels.WizardShell;

// A step of a wizard: it knows the pane it was reached from (Origin), the root of its wizard and the panes it leads to.
public class WizardShellPane : LocalizableScreen, IWizardShellPane
{
    private WizardShellPane m_Origin;
    protected RootShellPane m_Root;

    protected WizardShellPane(Guid guid)
    {
        Guid = guid;
    }

    public Guid Guid { get; }

    public WizardShellPane Origin
    {
        get => m_Origin;
        set
        {
            m_Origin = value;
            m_Root = value as RootShellPane ?? value?.Root;
        }
    }

    public RootShellPane Root => m_Root;

    public List<IWizardShellPane> Childrens { get; } = new();

    public virtual IWizardShellPane GetNextMoveWizardPane() => Childrens.Count > 0 ? Childrens[0] : null;

    public virtual IWizardShellPane GetBackMoveWizardPane() => Origin;

    public virtual void OnMovingNext()
    {
    }

    public virtual void OnMovingBack()
    {
    }

    public virtual bool IsNecessary() => true;
}

// Extensions, not members: a public Activate() on the pane would take over IActivate.Activate and call itself.
public static class WizardShellPaneExtensions
{
    public static void Activate(this WizardShellPane pane) => ((IActivate)pane).Activate();

    public static void Deactivate(this WizardShellPane pane, bool close) => ((IDeactivate)pane).Deactivate(close);
}

// The first pane of a plug-in's wizard, listed in the shell's browser.
public abstract class RootShellPane : WizardShellPane
{
    private string m_Description;

    protected RootShellPane(Guid? guid) : base(guid ?? System.Guid.NewGuid())
    {
        m_Root = this;
    }

    public string Description
    {
        get => m_Description;
        set
        {
            m_Description = value;
            NotifyOfPropertyChange(() => Description);
        }
    }

    public abstract IEnumerable<IWizardShellPane> GetPanes();
}
