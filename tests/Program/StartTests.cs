using System;
using System.Linq;
using ArmoniaProManager.DataManager;
using ArmoniaProManager.Framework;
using ArmoniaProManager.Model;
using ArmoniaProManager.Plugin.CustomModelBuilder;
using Caliburn.Micro;
using PowersoftSDK.Globalization.Interfaces;
using PowersoftSDK.Interfaces;
using PowersoftSDK.IO;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using Xunit;

namespace ArmoniaProManager.Tests.Program
{
    public class StartTests
    {
        [Fact]
        public void TheHostStartsItsAudioSystemAndLinksAndActivatesThePluginsOfItsFolder()
        {
            Properties.Settings.Default.SerialPort = "COM7";
            var host = new Host(new ProManagerAppInfo(), FileTypeManager.Default);
            var shell = new PowersoftSDK.UI.ViewModels.Shell.Shell(null, null, null);
            IoC.GetInstance = (type, key) =>
                type == typeof(ICultureHost) ? CultureHost.Instance
                : type == typeof(ICloudDataManager) ? CloudDataManager.Istance
                : type == typeof(IOemLoginManager) ? ProManagerLoginManager.Instance
                : type == typeof(PowersoftSDK.UI.ViewModels.Shell.Shell) ? shell
                : (object)null;

            host.Startup(new string[0]);

            Assert.NotNull(host.AudioSystem);
            Assert.Contains(host.AudioSystem.CommunicationManager.LinkManagers.Values, link => link.UniqueId == "COM7" && link.IsStarted);
            Assert.Contains(host.Plugins, plugin => plugin is CustomModelBuilder && plugin.IsActive);
            Assert.Single(shell.Browser.Roots.OfType<Plugin.CustomModelBuilder.RootShell.RootShellPaneViewModel>());
            ProgramSupport.StopRemoteController();
            Properties.Settings.Default.Reload();
        }
    }
}
