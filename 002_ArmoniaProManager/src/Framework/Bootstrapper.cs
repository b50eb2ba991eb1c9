/*
 * Bootstraps the WPF application on Caliburn.Micro with plugins and a splash screen, wiring global
 * exception handling, composition exports and the application's dialog helpers. BeforeConfigure
 * hooks the AppDomain, dispatcher and drag-drop exception handlers and creates the workaround
 * object. Configuration then fills the composition batches with shared singletons and the Host.
 * AfterConfigure finally stores the instance in a static field, and IsReady reads that field. The
 * static dialog and message-box helpers are exported as delegates: once IsReady is true they go
 * through the window manager resolved from IoC, and before that they fall back to plain WPF
 * dialogs. GetInstance answers three service types straight from the Host's audio system, and
 * OnExit stops the remote controller before the base exit runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using ArmoniaProManager.DataManager;
using ArmoniaProManager.Localization;
using ArmoniaProManager.Model;
using ArmoniaProManager.RemoteController;
using ArmoniaProManager.Shell;
using Caliburn.Micro;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Audio.Entities.Interfaces;
using PowersoftSDK.Audio.Extensions.SpeakersLibrary;
using PowersoftSDK.Controls.DragDrop;
using PowersoftSDK.Diagnostics.Exceptions;
using PowersoftSDK.Diagnostics.Logging;
using LogManager = PowersoftSDK.Diagnostics.Logging.LogManager;
using PowersoftSDK.Entities;
using PowersoftSDK.Entities.Interfaces;
using PowersoftSDK.Events.Manager;
using EventManager = PowersoftSDK.Events.Manager.EventManager;
using PowersoftSDK.ArmoniaProMan.Common.Interfaces;
using PowersoftSDK.Extensions;
using PowersoftSDK.Globalization;
using PowersoftSDK.Globalization.Interfaces;
using PowersoftSDK.Interfaces;
using PowersoftSDK.IO;
using PowersoftSDK.MVVM;
using PowersoftSDK.MVVM.SelectPathDialog;
using PowersoftSDK.MVVM.Windows;
using PowersoftSDK.MVVM.Windows.Extensions;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.MVVM.Windows.MessageBoxes;
using PowersoftSDK.Network;
using PowersoftSDK.Plugins;
using PowersoftSDK.UI.SplashScreen;
using PowersoftSDK.Windows.Dialogs;
using Shell=ArmoniaProManager.Shell;
using PowersoftSDK.WebSDK.OAuth.Interfaces;
using PowersoftSDK.WebSDK.OEM.Interfaces;

namespace ArmoniaProManager.Framework
{
    public class Bootstrapper : Bootstrapper<PowersoftSDK.UI.Shell.IShell, Host>.WithPlugins.WithSplashScreen<ISplashScreen>
    {
        /// <summary>
        /// Assigned only at the end of AfterConfigure, so IsReady stays false during configuration
        /// and the static helpers keep to plain WPF dialogs until then.
        /// </summary>
        static Bootstrapper m_Bootstrapper;
        /// <summary>
        /// Latches the first dispatcher exception, so only one report and one shutdown request come
        /// from OnDispatcherUnhandledException even if more exceptions arrive while the error box
        /// is shown.
        /// </summary>
        static bool m_UnhandledDispatcherExceptionSignaled;

        /// <summary>
        /// Created in BeforeConfigure, ahead of base configuration, so it already exists when
        /// ConfigureServiceProviderBatch exports it under five interfaces.
        /// </summary>
        ArmoniaWorkaroundImplementations m_armoniaWorkaroundImplementations;

        /// <summary>
        /// The helpers treat false as "do not resolve the window manager from IoC yet".
        /// </summary>
        public static bool IsReady
        {
            get
            {
                return m_Bootstrapper != null;
            }
        }

        protected override ILogWriterManager InitializeLogWriterManager()
        {
            return ProManagerLogWriterManager.Instance;
        }

        protected override void InitializeRuntime()
        {
            base.InitializeRuntime();

            ContextMenuService.InitializeWithViewModelBinder();
        }

        /// <summary>
        /// Yields the base assemblies first, then the SDK and Armonia shell view and view-model
        /// assemblies, so their types are included in the assembly source used to locate views.
        /// </summary>
        protected override IEnumerable<Assembly> GetAssembliesForAssemblySource()
        {
            foreach (var assembly in base.GetAssembliesForAssemblySource())
            {
                yield return assembly;
            }

            yield return typeof(PowersoftSDK.UI.ViewModels.Shell.Shell).Assembly;
            yield return typeof(PowersoftSDK.UI.Views.Shell.Shell).Assembly;
            yield return typeof(Armonia.UI.ViewModels.Shell.Shell).Assembly;
            yield return typeof(Armonia.UI.Views.Shell.Shell).Assembly;
        }

        /// <summary>
        /// Always writes the error log first, so the failure is recorded even if showing the
        /// notification itself fails.
        /// </summary>
        internal static void ReportException(Exception exception, string title = null, string message = null)
        {
            //Common Logging
            LogManager.WriteError($"{title}{Environment.NewLine}{exception}{Environment.NewLine + Environment.NewLine}{message}");

            //User notification
            var logMessage = exception.GetLogMessage(title);
            // Both branches show the same log message; before readiness a plain MessageBox with an
            // error icon replaces the window manager's exception box.
            if (IsReady) IoC.Get<IWindowManagerEx>().ShowExceptionBox(exception, title, logMessage);
            else MessageBox.Show(logMessage, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        [Export(typeof(ShowSelectPathDialog))]
        public static SelectedPathDialogResult ShowSelectPathDialog(SelectPathDialogOptions options)
        {
            if (IsReady)
            {
                return IoC.Get<IWindowManagerEx>().ShowSelectPathDialog(null, options);
            }
            else
            {
                //Otherwise go manual
                var owner = Application.Current != null ? Application.Current.MainWindow : null;
                // A null filter becomes empty, so every result built below carries a non-null
                // filter.
                var filter = options.Filter ?? string.Empty;

                // Only the file and folder dialog types are handled; any other type returned by
                // CreatePathDialog falls through to the empty result.
                switch (WindowManagerEx.CreatePathDialog(options))
                {
                    case FileDialog fileDialog:
                        if (fileDialog.ShowDialog(owner) == true)
                        {
                            return new SelectedPathDialogResult(filter, fileDialog.FilterIndex, fileDialog.FileNames);
                        }
                        break;
                    case FolderBrowserDialog folderBrowserDialog:
                        if (folderBrowserDialog.ShowDialog(owner) == true)
                        {
                            // A folder selection has no filter, so the index is -1 and the single
                            // selected path is wrapped in an array.
                            return new SelectedPathDialogResult(filter, -1, new[] { folderBrowserDialog.SelectedPath });
                        }
                        break;
                }

                // Reached on cancel, when ShowDialog returns false or null, or for an unmatched
                // dialog type: the result holds only the filter.
                return new SelectedPathDialogResult(filter);
            }
        }

        [Export(typeof(ShowMessageBox))]
        static MessageBoxResult ShowMessageBox(string message, string title = null, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Asterisk, MessageBoxResult defaultResult = MessageBoxResult.OK)
        {
            if (IsReady)
            {
                return IoC.Get<IWindowManagerEx>().ShowMessageBox(null, message, title, buttons, image, defaultResult);
            }
            else
            {
                // Uses the main window as owner when there is one, so the box stays in front of
                // it; otherwise it shows unowned.
                if (Application.Current != null && Application.Current.MainWindow != null)
                {
                    return MessageBox.Show(Application.Current.MainWindow, message, title, buttons, image, defaultResult, GetMessageBoxOptions(CultureInfo.CurrentCulture));
                }
                else
                {
                    return MessageBox.Show(message, title, buttons, image, defaultResult, GetMessageBoxOptions(CultureInfo.CurrentCulture));
                }
            }
        }

        [Export(typeof(ShowAdvancedMessageBox))]
        static AdvancedMessageBoxResult ShowAdvancedMessageBox(string message, string title = null, AdvancedMessageBoxButton buttons = AdvancedMessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Asterisk, AdvancedMessageBoxResult defaultResult = AdvancedMessageBoxResult.OK)
        {
            // Execute.OnUIThread runs the delegate synchronously on the UI thread, so result is
            // assigned before the return; None is returned only if the delegate never sets it.
            AdvancedMessageBoxResult result = AdvancedMessageBoxResult.None;
            Execute.OnUIThread(() =>
            {
                result = IoC.Get<IWindowManagerEx>().ShowAdvancedMessageBox(null, message, title, buttons, image, defaultResult);
            });

            return result;
        }

        [Export(typeof(ShowLocalizedDownloadStatusMessage))]
        static void ShowLocalizedDownloadStatusMessage(bool downloadInProgress, bool downloadIsIndeterminate, int downloadPercentage, LocalizationSource source, string key, params object[] args)
        {
            // Updates the status bar's download view model resolved from IoC; the message key is
            // localized through the given source with the supplied format arguments.
            var model = IoC.Get<Shell.StatusBar.DownloadStatus.ViewModel>();
            model.SetLocalized(x => x.DownloadMessage, source, key, null, args);
            model.DownloadInProgress = downloadInProgress;
            model.DownloadPercentage = downloadPercentage;
        }

        [Export(typeof(ShowDesyncCloudWindow))]
        static void ShowDesynchWindow(object item, string title = null)
        {
            // Passes a null owner, as the other window-manager calls here do.
            IoC.Get<IProManWindowManager>().ShowDesynchWindow(null, item, title);
        }

        /// <summary>
        /// With a right-to-left culture, such as one whose TextInfo.IsRightToLeft is true, the
        /// result is RightAlign | RtlReading plus any extra options; otherwise only the extra
        /// options remain, since None is zero.
        /// </summary>
        static MessageBoxOptions GetMessageBoxOptions(CultureInfo culture, MessageBoxOptions options = MessageBoxOptions.None)
        {
            if (culture.TextInfo.IsRightToLeft)
            {
                return MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading | options;
            }
            else
            {
                return MessageBoxOptions.None | options;
            }
        }

        static void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps WPF from tearing the application down itself, so
            // shutdown happens through Shutdown with a specific exit code instead.
            e.Handled = true;
            if (!m_UnhandledDispatcherExceptionSignaled)
            {
                m_UnhandledDispatcherExceptionSignaled = true;
                // The localized title format receives the sender as its argument.
                ReportException(e.Exception, string.Format(LocalizationManager.GetResource<string>(Helper.LocalizationSource, TextKeys.UnhandledDispatcherExceptionFormat), sender));
                Shutdown((int)ApplicationExitCodes.UnhandledDispatcherException, true);
            }
        }

        static void OnCurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is not guaranteed to be an Exception, so a non-Exception object is
            // replaced by an InvalidOperationException whose message says "terminating" when
            // IsTerminating is set.
            ReportException(e.ExceptionObject as Exception ?? new InvalidOperationException("Unable to identify the " + (e.IsTerminating ? "terminating " : string.Empty) + "exception"), string.Format(LocalizationManager.GetResource<string>(Helper.LocalizationSource, TextKeys.UnhandledAppDomainExceptionFormat), sender));
            // There is no latch here, unlike the dispatcher handler, so each AppDomain exception
            // reports and requests shutdown.
            Shutdown((int)ApplicationExitCodes.UnhandledAppDomainException, true);
        }

        static void OnDragDropManagerUnhandledException(object sender, UnhandledDragDropExceptionEventArgs e)
        {
            // Exceptions already marked handled by another subscriber are left alone, with no
            // report or shutdown.
            if (e.Handled == false)
            {
                e.Handled = true;
                ReportException(e.Exception, string.Format(LocalizationManager.GetResource<string>(Helper.LocalizationSource, TextKeys.UnhandledDragDropExceptionFormat), sender));
                Shutdown((int)ApplicationExitCodes.UnhandledDragDropException, true);
            }
        }

        static void OnOperationExecuteUnhandledException(object sender, EntityUnhandledExceptionEventArgs args)
        {
            // The report may show a window, so the whole handling is marshalled to the UI thread;
            // Handled is set inside that callback.
            Execute.OnUIThread(() =>
            {
                args.Handled = true;
                ReportException(args.Exception, string.Format(LocalizationManager.GetResource<string>(Helper.LocalizationSource, TextKeys.UnhandledOperationExceptionFormat), sender));
                Shutdown((int)ApplicationExitCodes.UnhandledOperationExecuteException, true);
            });
        }

        protected override void BeforeConfigure()
        {
            // Hooked before base configuration, so failures raised during configuration are also
            // reported and end in a coded shutdown.
            AppDomain.CurrentDomain.UnhandledException += OnCurrentDomainUnhandledException;
            Application.Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
            DragDropManager.UnhandledException += OnDragDropManagerUnhandledException;

            m_armoniaWorkaroundImplementations = new ArmoniaWorkaroundImplementations();

            base.BeforeConfigure();
        }

        protected override void AfterConfigure()
        {
            base.AfterConfigure();

            //The Dispatcher is created after the initialization of the CultureHost.Instance so we need to synchronize them
            Execute.OnUIThread(() => Dispatcher.CurrentDispatcher.SyncWithCultureHost(CultureHost.Instance));

            // Set last, after base configuration and the culture synchronization request, so
            // IsReady only turns true once both have run.
            m_Bootstrapper = this;
        }

        protected override IApplicationInfo InitializeAppInfo()
        {
            return new ProManagerAppInfo();
        }

        /// <summary>
        /// Uses the same FileTypeManager.Default instance that ConfigureServiceProviderBatch later
        /// exports as IFileTypeManager.
        /// </summary>
        protected override Host InitializeHost()
        {
            //Remember the FileTypeManager dependency
            return new Host(AppInfo, FileTypeManager.Default);
        }

        protected override void ConfigureServiceProviderBatch(CompositionBatch batch)
        {
            base.ConfigureServiceProviderBatch(batch);

            // Several contracts map to the same object: the Host alone backs nine interfaces, and
            // the login and cloud managers each back more than one. Every importer of those
            // contracts therefore shares one instance.
            batch.AddExportedValue<Armonia.UI.Shell.IShell>(Shell.ArmoniaShell.Istance);
            batch.AddExportedValue<ICultureHost>(CultureHost.Instance);
            batch.AddExportedValue<IAudioPluginHost>(Host);
            batch.AddExportedValue<IEntityModelPluginHost>(Host);
            batch.AddExportedValue<IProtocolHandlerPluginHost>(Host);
            batch.AddExportedValue<IPluginHost>(Host);
            batch.AddExportedValue<IProvidePresetsDirectory>(Host);
            batch.AddExportedValue<ILoginManager>(ProManagerLoginManager.Instance);
            batch.AddExportedValue<IOemLoginManager>(ProManagerLoginManager.Instance);
            batch.AddExportedValue<ICloudDataManager>(CloudDataManager.Istance);
            batch.AddExportedValue<ICloudDataManagerEx>(CloudDataManager.Istance);
            batch.AddExportedValue<IOfflineConnectionManager>(CloudDataManager.Istance);
            batch.AddExportedValue<IBusyOperationManager>(BusyOperationManager.Istance);
            batch.AddExportedValue<IHostUserInfo>(Host);
            batch.AddExportedValue<IFileTypeManager>(FileTypeManager.Default);
            batch.AddExportedValue<IEventManager>(EventManager.Istance);
            batch.AddExportedValue<IProvideProjectMode>(m_armoniaWorkaroundImplementations);
            batch.AddExportedValue<IProvideCustomCurves>(m_armoniaWorkaroundImplementations);
            batch.AddExportedValue<IProvideProjectInfos>(m_armoniaWorkaroundImplementations);
            batch.AddExportedValue<IProvideSystemMode>(m_armoniaWorkaroundImplementations);
            batch.AddExportedValue<IExceptionHandler>(m_armoniaWorkaroundImplementations);
            batch.AddExportedValue<IEntitySystemProvider>(Host);
            batch.AddExportedValue<IEntitySystemProvider<AudioSystem>>(Host);
        }

        protected override void ConfigureIoCDependantServiceProviderBatch(CompositionBatch batch)
        {
            base.ConfigureIoCDependantServiceProviderBatch(batch);

            // Kept in the IoC-dependent batch rather than the first one, so it is added in a
            // separate later step.
            batch.AddExportedValue<ILoggedUserProvider>(ProManagerLoggedUserProvider.Instance);
        }

        protected override object GetInstance(Type service, string key)
        {
            // These three types bypass the container. The first and third are read from
            // Host.AudioSystem on every request, so callers get whatever manager that system holds
            // at that moment. The speaker preset library comes from its static singleton, and any
            // other service goes to the base resolution.
            if (service == typeof(IModificationManager))
            {
                return Host.AudioSystem.ModificationManager;
            }
            else if (service == typeof(IProvideSpeakerPresetLibrary))
            {
                return SpeakersLibraryService.Instance;
            }
            else if (service == typeof(CommunicationManager))
            {
                return Host.AudioSystem.CommunicationManager;
            }
            else
            {
                return base.GetInstance(service, key);
            }
        }

        protected override void OnStartingUp(object sender, StartupEventArgs e)
        {
            base.OnStartingUp(sender, e);

            // Routes exceptions from audio system operations to
            // OnOperationExecuteUnhandledException, which reports them on the UI thread and shuts
            // down.
            Host.AudioSystem.OperationExecuteUnhandledException += OnOperationExecuteUnhandledException;
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            // The remote controller is stopped before the base exit handling runs.
            RemoteController.RemoteController.Stop();
            base.OnExit(sender, e);
        }
    }
}
