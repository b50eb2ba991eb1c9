// Stand-in for the vendor SDK namespace PowersoftSDK.UI.WizardShell, which can't be had: only the members this project calls.
using System.Collections.Generic;
using Caliburn.Micro;

namespace PowersoftSDK.UI.WizardShell;

public interface IWizardShellPane : IScreen
{
    IWizardShellPane GetNextMoveWizardPane();
    IWizardShellPane GetBackMoveWizardPane();
    void OnMovingNext();
    void OnMovingBack();
    bool IsNecessary();
    List<IWizardShellPane> Childrens { get; }
}
