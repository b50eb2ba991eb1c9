/*
 * A singleton, created on first access, that signs in through SignInService and keeps the
 * resulting user and workspace, raising LoginFailed or WorkspaceChanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PowersoftSDK.WebSDK.OAuth;
using PowersoftSDK.WebSDK.OAuth.Interfaces;
using PowersoftSDK.WebSDK.OAuth.Responses;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using PowersoftSDK.WebSDK.OEM.Models;
using PowersoftSDK.WebSDK.OEM.Models.CompaniesAggregations;

namespace ArmoniaProManager.DataManager;

public class ProManagerLoginManager : ILoginManager, IOemLoginManager
{
	private static ProManagerLoginManager m_instance;

	private readonly SignInService m_signIn = SignInService.Istance;

	public static ProManagerLoginManager Instance
	{
		get
		{
			return m_instance ?? (m_instance = new ProManagerLoginManager());
		}
	}

	public UserInfo LoggedUserInfo { get; private set; }

	public OemWorkspace CurrentWorkspace { get; private set; }

	public event EventHandler LoginFailed;

	public event EventHandler<BusinessCompanyUserRole> WorkspaceChanged;

	private ProManagerLoginManager()
	{
	}

	public async Task Login(bool interactive, CancellationToken cancellationToken)
	{
		// LoggedUserInfo is overwritten even when sign-in fails, so a failure clears any earlier
		// user while CurrentWorkspace keeps its old value.
		LoggedUserInfo = await m_signIn.SignInAsync(interactive, cancellationToken);
		if (LoggedUserInfo == null)
		{
			this.LoginFailed?.Invoke(this, EventArgs.Empty);
			return;
		}
		CurrentWorkspace = m_signIn.Workspace;
		// The event carries the workspace's company role, or null when the sign-in service returns
		// no workspace.
		this.WorkspaceChanged?.Invoke(this, CurrentWorkspace?.CompanyUserRole);
	}
}
