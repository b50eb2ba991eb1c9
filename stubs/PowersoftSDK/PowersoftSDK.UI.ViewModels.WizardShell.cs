// Stand-in for the vendor SDK namespace PowersoftSDK.UI.ViewModels.WizardShell, which can't be had: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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

    // Screen activates through its explicit IActivate/IDeactivate, which this class maps to these public forms: they hand on to Screen's.
    public void Activate() => ((System.Action)Delegate.CreateDelegate(typeof(System.Action), this, screen(typeof(IActivate), "Activate")))();

    public void Deactivate(bool close) => ((Action<bool>)Delegate.CreateDelegate(typeof(Action<bool>), this, screen(typeof(IDeactivate), "Deactivate")))(close);

    private static MethodInfo screen(Type contract, string name) => typeof(Screen).GetInterfaceMap(contract).TargetMethods.Single(m => m.Name.EndsWith("." + name));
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
