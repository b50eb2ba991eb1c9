/*
 * Starts a host with its plugins and checks the result. The audio system must exist, and the link
 * manager must be added on the configured serial port. The CustomModelBuilder and DSPInit plugins
 * must be active and each show one root pane in the shell's browser. Deactivating every plugin
 * must leave the browser with no roots. The serial port setting is changed for the test and
 * reloaded at the end.
 */
using System.Linq;
using ArmoniaProManager.Plugin.CustomModelBuilder;
using ArmoniaProManager.Plugin.DSPInit;
using Caliburn.Micro;
using PowersoftSDK.Audio.CustomModels;
using PowersoftSDK.Plugins;
using Xunit;
using SdkShell = PowersoftSDK.UI.ViewModels.Shell.Shell;

namespace ArmoniaProManager.Tests.Program
{
    public class StartTests
    {
        [Fact]
        public void TheHostStartsItsAudioSystemAndLinksAndActivatesThePluginsOfItsFolder()
        {
            // This port name appears in the expected log line.
            Properties.Settings.Default.SerialPort = "COM7";
            // The log capture is disposed when the test method ends.
            using var log = new ProgramSupport.Log();

            var host = ProgramSupport.StartHostWithPlugins();
            var shell = IoC.Get<SdkShell>();

            Assert.NotNull(host.AudioSystem);
            Assert.Contains("Information Link manager COM7 has been added", log.Lines);
            Assert.Contains(host.Plugins, plugin => plugin is CustomModelBuilder && plugin.IsActive);
            Assert.Contains(host.Plugins, plugin => plugin is DSPInitPlugin && plugin.IsActive);
            // The custom models plugin must be both globally active and one of the host's own
            // plugins.
            Assert.Contains(PluginManager.ActivePlugins, plugin => plugin is CustomModelsPlugin && host.Plugins.Contains(plugin));
            Assert.Single(shell.Browser.Roots.OfType<Plugin.CustomModelBuilder.RootShell.RootShellPaneViewModel>());
            Assert.Single(shell.Browser.Roots.OfType<Plugin.DSPInit.RootShell.RootShellPaneViewModel>());

            foreach (var plugin in host.Plugins)
                plugin.Deactivate();

            // Every root pane comes from a plugin, so none remain after deactivation.
            Assert.Empty(shell.Browser.Roots);
            ProgramSupport.StopRemoteController();
            // Reload replaces the unsaved COM7 value with the stored settings.
            Properties.Settings.Default.Reload();
        }
    }
}
