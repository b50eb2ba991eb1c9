using System;
using System.Collections.Generic;
using System.Linq;
using ArmoniaProManager.DataManager;
using ArmoniaProManager.Framework;
using ArmoniaProManager.Model;
using ArmoniaProManager.Plugin.CustomModelBuilder;
using ArmoniaProManager.Plugin.DSPInit;
using Caliburn.Micro;
using PowersoftSDK.Diagnostics.Logging;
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
            var log = new LogLines();
            var logWriters = new LogWriterManager();
            logWriters.Add(log);
            LogWriterManager.Current = logWriters;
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
            lock (log)
                Assert.Contains("Link manager COM7 has been added", log);
            Assert.Contains(host.Plugins, plugin => plugin is CustomModelBuilder && plugin.IsActive);
            Assert.Contains(host.Plugins, plugin => plugin is DSPInitPlugin && plugin.IsActive);
            Assert.Single(shell.Browser.Roots.OfType<Plugin.CustomModelBuilder.RootShell.RootShellPaneViewModel>());
            Assert.Single(shell.Browser.Roots.OfType<Plugin.DSPInit.RootShell.RootShellPaneViewModel>());

            foreach (var plugin in host.Plugins)
                plugin.Deactivate();

            Assert.Empty(shell.Browser.Roots);
            ArmoniaProManager.RemoteController.RemoteController.Stop();
            Properties.Settings.Default.Reload();
            LogWriterManager.Current = null;
        }

        private class LogLines : List<string>, ILogWriter
        {
            public void Write(LogMessageType type, string message)
            {
                lock (this)
                    Add(message);
            }
        }
    }
}
