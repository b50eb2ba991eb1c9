/*
 * Extends the shared window manager with one method per application dialog. Each method resolves a
 * factory delegate from IoC, creates the view model, primes it when needed with SetStart or Mode,
 * and shows it. Dialogs that return a value read Result once showing returns. The class is
 * exported under four window manager contracts, so each of them resolves to this class, and
 * ShowDialog and ShowWindow are overridden to blur the shell around the base call.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using Armonia.UI;
using Armonia.UI.AcceptLicenseBox;
using Armonia.UI.AccessManagerLogin;
using Armonia.UI.AutoUpdateBox;
using Armonia.UI.OfflineObjFinder;
using Armonia.UI.Shell;
using Armonia.UI.TemplateBox;
using Armonia.UI.VersionsBox;
using Caliburn.Micro;
using PowersoftSDK.AutoUpdate.Interfaces;
using PowersoftSDK.MVVM.Windows;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.UI;

namespace ArmoniaProManager.Framework;

[Export(typeof(IWindowManager))]
[Export(typeof(IWindowManagerEx))]
[Export(typeof(IProManWindowManager))]
[Export(typeof(IArmoniaWindowManager))]
public class ProManWindowManager : WindowManagerEx, IProManWindowManager, IArmoniaWindowManager, IWindowManagerEx, IWindowManager
{
	[ImportingConstructor]
	public ProManWindowManager()
	{
	}

	public void ShowPowersoftLoginBox()
	{
		IPowersoftLoginBox rootModel = IoC.Get<CreatePowersoftLoginBox>()();
		ShowWindowFromViewModel(rootModel);
	}

	public AutoUpdateMessageBoxResult ShowAutoUpdateMessageBox(IEnumerable<IVersionDetails> versions)
	{
		IAutoUpdateMessageBox autoUpdateMessageBox = IoC.Get<CreateAutoUpdateMessageBox>()(versions);
		// Shown through ShowViewFromViewModel with no parent model, unlike the other dialogs here,
		// and Result is read after that call returns.
		ShowViewFromViewModel(null, autoUpdateMessageBox);
		return autoUpdateMessageBox.Result;
	}

	public void ShowDesynchWindow(object rootViewModel, object item, string title = null)
	{
		IDesyncWindow rootModel = IoC.Get<CreateDesyncCloudWindow>()(item, title);
		// The caller's root view model is passed along as owner; this is the only window method
		// here given one.
		ShowWindowFromViewModel(rootViewModel, rootModel);
	}

	public AcceptLicenseBoxReturn ShowAcceptNewLicenseBox()
	{
		IAcceptLicenseBox rootModel = IoC.Get<CreateAcceptNewLicenseBox>()();
		ShowWindowFromViewModel(rootModel);
		// Result is read right after showing, so it reflects the state the box holds once showing
		// has returned.
		return rootModel.Result;
	}

	public Armonia.UI.AccessManDepre.AccessManagerDeprecatedReturn ShowAccessManagerDeprecatedWarning()
	{
		Armonia.UI.AccessManDepre.IAccessManagerDeprecatedBox rootModel = IoC.Get<CreateAccessManagerDeprecatedBox>()();
		ShowWindowFromViewModel(rootModel);
		return rootModel.Result;
	}

	public void ShowAccessManagerLoginBox()
	{
		IAccessManagerLoginBox rootModel = IoC.Get<CreateAccessManagerLoginBox>()();
		ShowWindowFromViewModel(rootModel);
	}

	public void ShowOfflineObjectsFinder(OfflineObjFinderMode mode)
	{
		IOfflineObjectFinder offlineObjectFinder = IoC.Get<CreateOfflineObjectFinder>()();
		// Mode is set before showing so the finder opens in the requested mode.
		offlineObjectFinder.Mode = mode;
		ShowWindowFromViewModel(offlineObjectFinder);
	}

	public ProjectVersionsBoxReturn ShowProjectVersionsBox(bool newVersion = false)
	{
		IProjectVersionsBox projectVersionsBox = IoC.Get<CreateProjectVersionsBox>()();
		// SetStart must run before showing, and newVersion is forwarded to it.
		projectVersionsBox.SetStart(newVersion);
		ShowWindowFromViewModel(projectVersionsBox);
		return projectVersionsBox.Result;
	}

	public Armonia.UI.SavingProjBox.SavingProjectBoxReturn ShowSavingProjectBox(bool isMoveToCloud, bool saveAsync = true)
	{
		Armonia.UI.SavingProjBox.ISavingProjectBox savingProjectBox = IoC.Get<CreateSavingProjectBox>()();
		savingProjectBox.SetStart(isMoveToCloud, saveAsync);
		ShowWindowFromViewModel(savingProjectBox);
		return savingProjectBox.Result;
	}

	public void ShowShareProjectBox()
	{
		IShareProjectBox shareProjectBox = IoC.Get<CreateShareProjectBox>()();
		shareProjectBox.SetStart();
		ShowWindowFromViewModel(shareProjectBox);
	}

	public TemplateRecentBoxReturn ShowTemplateRecentBox(TemplateRecentBoxTab tab = TemplateRecentBoxTab.FromLocal)
	{
		ITemplateRecentBox templateRecentBox = IoC.Get<CreateTemplateRecentBox>()();
		templateRecentBox.SetStart();
		ShowWindowFromViewModel(templateRecentBox);
		return templateRecentBox.Result;
	}

	public override bool? ShowDialog(object rootModel, object context = null)
	{
		// Each lookup resolves IShell from IoC at the moment of the call.
		IoC.Get<IShell>().ShowBlur = true;
		try
		{
			return base.ShowDialog(rootModel, context);
		}
		finally
		{
			// Reset in finally, so an exception from the base dialog does not leave the shell
			// blurred.
			IoC.Get<IShell>().ShowBlur = false;
		}
	}

	public override void ShowWindow(object rootModel, object context = null)
	{
		IoC.Get<IShell>().ShowBlur = true;
		try
		{
			base.ShowWindow(rootModel, context);
		}
		finally
		{
			// Same pattern as ShowDialog: the blur is cleared whether or not the base call throws.
			IoC.Get<IShell>().ShowBlur = false;
		}
	}
}
