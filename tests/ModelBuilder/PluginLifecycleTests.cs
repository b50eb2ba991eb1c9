using System.Linq;
using ArmoniaProManager.DataManager;
using ArmoniaProManager.Framework;
using ArmoniaProManager.Model;
using ArmoniaProManager.Plugin.CustomModelBuilder;
using ArmoniaProManager.Plugin.CustomModelBuilder.RootShell;
using Caliburn.Micro;
using PowersoftSDK.Globalization.Interfaces;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using Xunit;
using FileTypeManager = PowersoftSDK.IO.FileTypeManager;

namespace ArmoniaProManager.Tests.ModelBuilder
{
    public class PluginLifecycleTests
    {
        [Fact]
        public void ThePluginTheHostActivatesPutsItsRootPaneInTheShellsBrowserAndTakesItOutWhenDeactivated()
        {
            var host = new Host(new ProManagerAppInfo(), FileTypeManager.Default);
            var shell = new PowersoftSDK.UI.ViewModels.Shell.Shell(null, null, null);
            IoC.GetInstance = (type, key) =>
                type == typeof(ICultureHost) ? CultureHost.Instance
                : type == typeof(ICloudDataManager) ? CloudDataManager.Istance
                : type == typeof(IOemLoginManager) ? ProManagerLoginManager.Instance
                : type == typeof(PowersoftSDK.UI.ViewModels.Shell.Shell) ? shell
                : (object)null;
            host.Startup(new string[0]);
            ArmoniaProManager.RemoteController.RemoteController.Stop();

            var plugin = host.Plugins.OfType<CustomModelBuilder>().Single();
            var root = shell.Browser.Roots.OfType<RootShellPaneViewModel>().Single();
            Assert.IsType<Plugin.CustomModelBuilder.Shell.Panes.ViewModels.ModelList>(root.Panels[0]);

            plugin.Deactivate();

            Assert.False(plugin.IsActive);
            Assert.DoesNotContain(root, shell.Browser.Roots);
        }
    }
}
