// Stand-in for the vendor SDK namespace PowersoftSDK.UI.ViewModels.SplashScreen, which can't be had: the splash view model base, only the members this project calls.
using System.Runtime.CompilerServices;
using Caliburn.Micro;
using PowersoftSDK.Plugins;
using PowersoftSDK.UI.SplashScreen;

namespace PowersoftSDK.UI.ViewModels.SplashScreen;

public class SplashScreen : Screen, ISplashScreen
{
    private string m_applicationState, m_applicationVersion, m_applicationRevision, m_applicationDescription, m_disclaimer, m_copyright, m_primaryMessage;

    public SplashScreen(IPluginHost host) { CompanyName = host.Info.CompanyName; }

    public string CompanyName { get; }
    public string ApplicationState { get => m_applicationState; set => Set(ref m_applicationState, value); }
    public string ApplicationVersion { get => m_applicationVersion; set => Set(ref m_applicationVersion, value); }
    public string ApplicationRevision { get => m_applicationRevision; set => Set(ref m_applicationRevision, value); }
    public string ApplicationDescription { get => m_applicationDescription; set => Set(ref m_applicationDescription, value); }
    public string Disclaimer { get => m_disclaimer; set => Set(ref m_disclaimer, value); }
    public string Copyright { get => m_copyright; set => Set(ref m_copyright, value); }
    public string PrimaryMessage { get => m_primaryMessage; set => Set(ref m_primaryMessage, value); }

    private void Set(ref string field, string value, [CallerMemberName] string propertyName = null)
    {
        field = value;
        NotifyOfPropertyChange(propertyName);
    }
}
