/*
 * Starts the WPF app through the instance-aware base, passing a fixed number.
 */
using PowersoftSDK.Windows.InstanceAware;

namespace ArmoniaProManager;

public partial class App : InstanceAwareApplication
{
    public App() : base(43883u)
    {
        // Applies App.xaml, whose x:Class must stay ArmoniaProManager.App.
        InitializeComponent();
        new Framework.Bootstrapper().Initialize();
    }
}
