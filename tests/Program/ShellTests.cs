/*
 * Tests the shell view model against the real host, each test building its shell through NewShell.
 * They cover the window caption, the startup sign-in, the cloud sync status text, the text of the
 * update question and the silent install when the shell closes. xUnit creates a new instance for
 * each test. The constructor registers the program's services with ProgramSupport.Services,
 * passing the LoginBoxes counter as the window manager. Dispose removes the registry key, the
 * marker file and the temporary folder, puts VersionHandler.Type back to Release and stops the
 * remote controller, so one test's changes don't reach the next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Armonia.Framework;
using ArmoniaProManager.DataManager;
using ArmoniaProManager.Framework;
using ArmoniaProManager.Model;
using Caliburn.Micro;
using Microsoft.Win32;
using FileTypeManager = PowersoftSDK.IO.FileTypeManager;
using PowersoftSDK.AutoUpdate;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.Versioning;
using PowersoftSDK.WebSDK.OAuth;
using PowersoftSDK.WebSDK.OEM;
using Xunit;

namespace ArmoniaProManager.Tests.Program
{
    public class ShellTests : IDisposable
    {
        /// <summary>
        /// App Paths key for ArmoniaPlus.exe under HKEY_LOCAL_MACHINE; only the startup test writes
        /// it.
        /// </summary>
        const string ArmoniaKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ArmoniaPlus.exe";
        /// <summary>
        /// A new temporary folder for each test instance, created when the field is initialised and
        /// deleted with its contents in Dispose.
        /// </summary>
        readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        /// <summary>
        /// Marker file beside the test binaries; the caption test creates it and expects the RC
        /// suffix.
        /// </summary>
        readonly string m_rcMarker = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "_promanager_rc.bin");
        readonly LoginBoxes m_windows = new LoginBoxes();

        public ShellTests() => ProgramSupport.Services(CloudDataManager.Istance, ProManagerLoginManager.Instance, Shell.ArmoniaShell.Istance, m_windows, new ProManagerAppInfo());

        public void Dispose()
        {
            // The false argument keeps this from throwing when a test never created the key.
            Registry.LocalMachine.DeleteSubKeyTree(ArmoniaKey, false);
            File.Delete(m_rcMarker);
            VersionHandler.Type = VersionType.Release;
            ProgramSupport.StopRemoteController();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Every test builds its shell the same way, with an auto updater on a new feed manager and
        /// download manager.
        /// </summary>
        static Shell.ViewModel NewShell(Host host) =>
            new Shell.ViewModel(host, null, null, null, new ProManAutoUpdater(new ProManFeedManager(), new ProManUpdateDownloadManger()));

        [Fact]
        public void TheCaptionNamesTheApplicationItsVersionAndItsSuffix()
        {
            // The file is empty; the test relies only on its presence.
            File.WriteAllText(m_rcMarker, "");
            var shell = NewShell(new Host(new ProManagerAppInfo(), FileTypeManager.Default));

            // The argument doesn't reach the caption, which the assertion builds only from the
            // application name, the assembly version and the suffix.
            shell.SetShellCaption("ignored");

            Assert.Equal($"UnknownApp {typeof(Host).Assembly.GetName().Version} RC", shell.DisplayName);
        }

        // Armonia missing or too old ends in ShowError, a WPF message box: here Armonia is installed and new enough.
        [Fact]
        public void WithArmoniaInstalledTheShellSignalsTheStartAndAFailedSignInShowsTheLoginBox()
        {
            // The Host assembly is copied under the Armonia name, so the key's default value
            // points at an existing file that carries the program's own version.
            var armonia = Path.Combine(m_folder, "ArmoniaPlus.exe");
            File.Copy(typeof(Host).Assembly.Location, armonia);
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + ArmoniaKey, string.Empty, armonia);
            // With no account the sign-in fails, which is what leads to the login box.
            SignInService.Istance.Account = null;
            var host = new Host(new ProManagerAppInfo(), FileTypeManager.Default);

            // OnViewLoaded is called by name through ProgramSupport.Call with a null argument.
            ProgramSupport.Call(NewShell(host), "OnViewLoaded", (object)null);

            // The login box request arrives asynchronously, so the counter is polled for up to
            // five seconds.
            Assert.True(SpinWait.SpinUntil(() => m_windows.Shown > 0, 5000));
            Assert.True(host.IsStartupCompleted);
        }

        [Fact]
        public void TheSyncStatusTextFollowsTheCloud()
        {
            var shell = NewShell(new Host(new ProManagerAppInfo(), FileTypeManager.Default));
            var texts = new List<string>();
            // Records the description on every property change; the lock is there because the
            // handler may run on other threads.
            shell.PropertyChanged += (s, e) => { lock (texts) texts.Add(shell.OperationDescription); };

            // A false status tells the shell that the cloud went offline.
            ProgramSupport.Raise(CloudService.Istance, "ConnectionStatusChanged", CloudService.Istance, false);
            Assert.Equal("Offline", shell.OperationDescription);
            CloudDataManager.Istance.Sync();

            // Requires "Offline", then "Syncing 100%", then an empty text after it; the joined
            // list becomes the failure message.
            lock (texts) Assert.True(texts.IndexOf("Syncing 100%") > texts.IndexOf("Offline") && texts.LastIndexOf("") > texts.IndexOf("Syncing 100%"), string.Join("|", texts));
        }

        // The update check's handler asks with a WPF box; the versions it describes there are these.
        [Fact]
        public void TheNewVersionQuestionDescribesTheVersionsNewerThanThisOneNewestFirst()
        {
            var shell = NewShell(new Host(new ProManagerAppInfo(), FileTypeManager.Default));
            // Entries are (version, description) pairs; the last one has exactly this assembly's
            // version.
            var versions = new[] { ("0.9", "older"), ("1.2", "second"), ("2.0", "first"), (typeof(Host).Assembly.GetName().Version.ToString(), "this") };

            var description = ProgramSupport.Call(shell, "getUpdateDescription", versions.Select(v => new VersionDetails { Version = v.Item1, Description = v.Item2 }));

            // Only 2.0 and 1.2 are kept, newest first, each description ending in CRLF; 0.9 and
            // the current version are dropped.
            Assert.Equal("first\r\nsecond\r\n", description);
        }

        // The download's completion handler also holds the WPF error box; its success branch keeps the file and asks for the update, as set here.
        [Fact]
        public void AnUpdateDownloadedBeforeClosingIsInstalledSilentlyWhenTheShellCloses()
        {
            // The installer is a shell script that writes its arguments to a file named after
            // itself with ".args" appended.
            var installer = Path.Combine(m_folder, "setup.sh");
            File.WriteAllText(installer, "#!/bin/sh\necho \"$@\" > \"$0.args\"\n");
            // Without the execute bit the process start would fail.
            Process.Start("chmod", $"+x \"{installer}\"").WaitForExit();
            var host = ProgramSupport.StartHost(m_windows);
            var shell = NewShell(host);
            // Both fields are set by name, giving the state that a completed download leaves.
            ProgramSupport.Field(typeof(Shell.ViewModel), "m_autoUpdateFile").SetValue(shell, installer);
            ProgramSupport.Field(typeof(Shell.ViewModel), "m_doAutoUpdate").SetValue(shell, true);

            ((IActivate)shell).Activate();
            ((IDeactivate)shell).Deactivate(true);

            // The installer runs as a separate process, so the test waits up to five seconds for
            // it to write its arguments.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(installer + ".args") && File.ReadAllText(installer + ".args").Length > 0, 5000));
            Assert.Equal("/SP- /silent /noicons /MERGETASKS=!resetlayout", File.ReadAllText(installer + ".args").Trim());
            // Closing the shell also stops the host's communication manager.
            Assert.False(host.AudioSystem.CommunicationManager.IsStarted);
        }

        /// <summary>
        /// Counts calls to ShowPowersoftLoginBox and ignores desync windows.
        /// </summary>
        class LoginBoxes : IProManWindowManager
        {
            public int Shown;
            public void ShowPowersoftLoginBox() => Shown++;
            public void ShowDesynchWindow(object rootViewModel, object item, string title = null) { }
        }
    }
}
