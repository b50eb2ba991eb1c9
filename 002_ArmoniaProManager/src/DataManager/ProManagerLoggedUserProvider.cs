/*
 * Reports whether a user is logged in by checking, on each call, that the login manager singleton
 * holds user info.
 */
using PowersoftSDK.WebSDK.OAuth.Interfaces;

namespace ArmoniaProManager.DataManager;

public class ProManagerLoggedUserProvider : ILoggedUserProvider
{
	private static ProManagerLoggedUserProvider m_instance;

	public static ProManagerLoggedUserProvider Instance
	{
		get
		{
			return m_instance ?? (m_instance = new ProManagerLoggedUserProvider());
		}
	}

	public bool IsLoggedIn => ProManagerLoginManager.Instance.LoggedUserInfo != null;

	private ProManagerLoggedUserProvider()
	{
	}
}
