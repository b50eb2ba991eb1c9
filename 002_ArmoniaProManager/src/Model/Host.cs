using Armonia.Common;
using ArmoniaProManager.Localization;
using ArmoniaProManager.Properties;
using ArmoniaProManager.RemoteController;
using Caliburn.Micro;
using Newtonsoft.Json;
using PowersoftSDK.ArmoniaProMan.Common.Interfaces;
using PowersoftSDK.ArmoniaProMan.Common.Remote;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Audio.Windows.InstallActions;
using PowersoftSDK.Diagnostics.Logging;
using LogManager = PowersoftSDK.Diagnostics.Logging.LogManager;
using PowersoftSDK.Entities;
using PowersoftSDK.Entities.Interfaces;
using PowersoftSDK.Events;
using PowersoftSDK.Extensions;
using PowersoftSDK.Globalization;
using PowersoftSDK.Globalization.Interfaces;
using PowersoftSDK.Interfaces;
using PowersoftSDK.IO;
using PowersoftSDK.MVVM;
using PowersoftSDK.MVVM.BaseHostApplication;
using PowersoftSDK.MVVM.Windows;
using PowersoftSDK.Network;
using PowersoftSDK.Network.Abstraction;
using PowersoftSDK.Network.Abstraction.Serial;
using PowersoftSDK.Network.Abstraction.Udp;
using PowersoftSDK.Network.Abstraction.Zmq;
using PowersoftSDK.Network.EventArguments;
using PowersoftSDK.Network.Extensions;
using PowersoftSDK.PackageManager;
using PowersoftSDK.Plugins;
using PowersoftSDK.SpeakerPreset;
using PowersoftSDK.UI.Shell;
using PowersoftSDK.Windows.Plugins;
using PowersoftSDK.Windows.Skinning;
using PowersoftSDK.WebSDK.OAuth.Interfaces;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Path = System.IO.Path;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;

namespace ArmoniaProManager.Model
{
    /// <summary>
    /// Defines the application host.
    /// </summary>
    public sealed class Host : WithPlugins, IArmoniaRelatedApplication, IAudioPluginHost, IPluginHost,
        IEntitySystemProvider<AudioSystem>, IEntitySystemProvider, IEntityModelPluginHost, IProtocolHandlerPluginHost,
        IRemoteControllerManager, IProvidePresetsDirectory, IProvideSpeakerPresetsDirectory, IAudioSystem, IHostUserInfo
    {
        /// <summary>
        /// The Armonia application executable file name.
        /// </summary>
        private const string ARMONIA_EXE_FILE = "ArmoniaPlus.exe";

        /// <summary>
        /// The Armonia application minimum supported version.
        /// </summary>
        private const string ARMONIA_MIN_VERSION = "1.0.0";

        /// <summary>
        /// The ArmoniaPro ports.
        /// </summary>
        private const int DEFAULT_PORT = 8001;
        private const int REMOTE_PORT = 8002;

        /// <summary>
        /// The default host network address.
        /// </summary>
        private static readonly IPAddress
            m_defaultAddress = IPAddress.Any;

        /// <summary>
        /// The Armonia installation directory path.
        /// </summary>
        public string ArmoniaPath { get; }

        /// <summary>
        /// Gets a value indicating whether Armonia is installed.
        /// </summary>
        public bool IsArmoniaInstalled { get; private set; }

        /// <summary>
        /// Gets the Armonia version.
        /// </summary>
        public Version ArmoniaVersion { get; private set; }

        /// <summary>
        /// Gets the audio system.
        /// </summary>
        public AudioSystem AudioSystem { get; private set; }

        /// <summary>
        /// Gets the entity model manager.
        /// </summary>
        EntityModelManager IEntityModelPluginHost.ModelManager => AudioSystem.ModelManager;

        /// <summary>
        /// User email (for OEM applications)
        /// </summary>
        public string UserEmail
        {
            get
            {
                var loginManager = (ILoginManager)IoC.Get<IOemLoginManager>();
                var userEmail = loginManager.LoggedUserInfo?.UserName;
                return userEmail;
            }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Gets the protocol manager.
        /// </summary>
        ProtocolManager IProtocolHandlerPluginHost.ProtocolManager => AudioSystem.CommunicationManager.ProtocolManager;

        /// <summary>
        /// Gets the preset directory paths.
        /// </summary>
        public string[] PresetsDirectories => new string[] { PresetsDirectory };
        
        /// <summary>
        /// Gets the speaker preset directory path.
        /// </summary>
        public string SpeakerPresetsDirectory { get; private set; }

        #region IArmoniaRelatedApplication Implementation

        /// <summary>
        /// Gets the minimum supported Armonia application version.
        /// </summary>
        public Version ArmoniaMinSupportedVersion => new Version(ARMONIA_MIN_VERSION);

        /// <summary>
        /// Gets a value indicating whether this instance is the first run.
        /// </summary>
        /// <value><c>true</c> if this instance is the first run; otherwise, <c>false</c>.</value>
        public bool IsFirstRun { get; private set; }

        #endregion IArmoniaRelatedApplication Implementation

        public string PresetsDirectory { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Host"/> class.
        /// </summary>
        /// <param name="appInfo">The application information.</param>
        /// <param name="fileManager">The file type manager.</param>
        public Host(IApplicationInfo appInfo, IFileTypeManager fileManager) : base(appInfo)
        {
            //FirstRun flag
            IsFirstRun = Settings.Default.IsFirstRun;
            
            //Armonia Installation Detection
            IsArmoniaInstalled = ArmoniaPathHelper.TryGetArmoniaInstallationPath(out var armoniaPath);
            ArmoniaPath = armoniaPath ?? string.Empty;
            PresetsDirectory = Path.Combine(ArmoniaPath, "Plugins", "Presets");
            SpeakerPresetsDirectory = Path.Combine(ArmoniaPath, "Plugins", "SpeakersLibrary");

            // Speaker presets (v2 - multiway).
            fileManager.Register("Speaker",
                new FileTypeHandler(".spk2", "Multi-Ways Speaker Preset V2 file",
                    importSpeakerV2, (FileTypeExportHandler)null, typeof(SpeakerConfiguration)), false);


            // Armonia Version Detection
            if (IsArmoniaInstalled)
            {
                ArmoniaVersion = getArmoniaVersion();
            }

            _ = PackageManager.Instance;

#pragma warning disable CA1416
            // Audio Install Actions
            InstallActionManager.Instance.RegisterAction<LoadSpeakerPresetAction>();
            InstallActionManager.Instance.RegisterAction<LoadActiveSpeakerPresetAction>();
            InstallActionManager.Instance.RegisterAction<RefreshFpspkLibraryAction>();
            InstallActionManager.Instance.RegisterAction<RefreshPspkLibraryAction>();
            InstallActionManager.Instance.RegisterAction<RefreshSpkLibraryAction>();
#pragma warning restore CA1416

            NetworkDiscoveryHelper.Istance.Options = NetworkDiscoveryHelper.DiscoveryOptions.NicOnlyDhcp;

            SettingsManager.Host = this;
        }

        private void RemoteController_MessageReceived(EventArgsWrapper<string> e)
        {
            var shell = IoC.Get<PowersoftSDK.UI.ViewModels.Shell.Shell>();

            if (shell?.LoggedUserProvider is null || !shell.LoggedUserProvider.IsLoggedIn)
                return;

            try
            {
                var res = JsonConvert.DeserializeObject<BaseRequest>(e.Value);

                if (!shell.ManageRemoteMessage(this, res!, e.Value!))
                {
                    LogManager.WriteWarning($"Cannot manage request: {res!.ID}");
                }
            }
            catch (Exception ex)
            {
                LogManager.WriteError("Received wrong json: " + Environment.NewLine + e.Value);
                LogManager.WriteError(ex.GetLogMessage());
            }
        }

        #region Private Methods

        /// <summary>
        /// Handles the <see cref="CommunicationManager.UntranslatableMessageReceived"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnUntranslatableMessageReceived(object sender, UntraslatableMessageReceivedEventArgs args)
        {
            if (LogManager.Allows(LogMessageType.Error))
            {
                LogManager.Write(LogMessageType.Error, "Untranslatable data received through {0} {1}", args.Link,
                    args.Data.ToSequenceString($"{{", $"}}", " ", b => b.ToHexString()));
            }
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.RequestMessageTimedOut"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnRequestMessageTimedOut(object sender, RequestMessageTimedOutEventArgs args)
        {
            if (LogManager.Allows(LogMessageType.Verbose))
            {
                LogManager.Write(LogMessageType.Verbose, "{{{0}}} Request [{1}]{2} has timed out [{3}, {4}]: {5}",
                    args.Link, args.Request.MessageId,
                    args.Entity != null ? $" from {args.Entity}" : string.Empty, -1 * args.AvailableRetries,
                    args.Priority, args.Request);
            }
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.RequestMessageFailed"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnRequestMessageFailed(object sender, RequestMessageFailedEventArgs args)
        {
            if (args.Entity != null)
            {
                if (LogManager.Allows(LogMessageType.Verbose))
                {
                    LogManager.Write(LogMessageType.Verbose,
                        "{{{0}}} Request [{1}] from {2} has failed: {3}", args.Link, args.Request.MessageId,
                        args.Entity, args.Request);
                }
            }
        }

        /// <summary>
        /// Handles the <see cref="RemoteableEntity.LinkUp"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnLinkUp(object sender, LinkUpEventArgs args)
        {
            LogManager.Write(LogMessageType.Information, "Communication link for {0} has gone up", args.Entity);
        }

        /// <summary>
        /// Handles the <see cref="RemoteableEntity.LinkDown"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnLinkDown(object sender, LinkDownEventArgs args)
        {
            LogManager.Write(LogMessageType.Information, "Communication link for {0} has gone down", args.Entity);
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.MessageSent"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnMessageSent(object sender, OutgoingMessageSentEventArgs args)
        {
            if (LogManager.Allows(LogMessageType.Verbose))
            {
                LogManager.Write(LogMessageType.Verbose, "{{{0}}} Message{1} sent    : {2}", args.Link,
                    args.Entity != null ? $" to   {args.Entity}" : string.Empty, args.Message);
            }
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.MessageSendFailed"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnMessageSendFailed(object sender, OutgoingMessageSendFailedEventArgs args)
        {
            if (LogManager.Allows(LogMessageType.Verbose))
            {
                LogManager.Write(LogMessageType.Verbose, "{{{0}}} Message{1} not sent: {2}", args.Link,
                    args.Entity != null ? $" to   {args.Entity}" : string.Empty, args.Message);
            }
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.MessageReceived"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnMessageReceived(object sender, IncomingMessageReceivedEventArgs args)
        {
            if (LogManager.Allows(LogMessageType.Verbose))
            {
                if (args.Message.ToString() != string.Empty)
                {
                    LogManager.Write(LogMessageType.Verbose, "{{{0}}} Message from {1} received: {2}", args.Link,
                        args.Entity, args.Message);
                }
            }
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.MessageDiscarded"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnMessageDiscarded(object sender, MessageDiscardedEventArgs args)
        {
            var messageString = args.Message?.ToString();
            if (LogManager.Allows(LogMessageType.Information) && !string.IsNullOrWhiteSpace(messageString))
            {
                LogManager.Write(LogMessageType.Information, "{{{0}}} Message discared: {1}", args.Link, messageString);
            }
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.MessageIgnored"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnMessageIgnored(object sender, MessageIgnoredEventArgs args)
        {
            if (LogManager.Allows(LogMessageType.Warning))
            {
                LogManager.Write(LogMessageType.Warning, "{{{0}}} Message from {1} ignored ({2}): {3}", args.Link,
                    args.Entity, args.Reason, args.Message);
            }
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.InvalidMessageReceived"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnInvalidMessageReceived(object sender, InvalidMessageReceivedEventArgs args)
        {
            if (LogManager.Allows(LogMessageType.Error))
            {
                var data = new byte[args.Count];
                Buffer.BlockCopy(args.Data,
                    args.Offset, data, 0, args.Count);

                LogManager.Write(LogMessageType.Error, "{{{0}}} Message invalid: ({1}) {2}", args.Link,
                    args.Message.MessageId, data.ToSequenceString(string.Empty, string.Empty, " ", b => b.ToHexString())
                );
            }
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.BufferFlushed"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnBufferFlushed(object sender, ReceiveBufferFlushedEventArgs args)
        {
            LogManager.Write(LogMessageType.Warning, "{{{0}}} Buffer flushed due to too many unhandeled bytes{1}Data: {2}",
                args.Link, Environment.NewLine,
                args.Data.ToSequenceString("{", "}", " ", b => b.ToHexString()));
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.RemoteEntityDisconnected"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnRemoteEntityDisconnected(object sender, RemoteEntityDisconnectedEventArgs args)
        {
            LogManager.Write(LogMessageType.Verbose, "Remote entity disconnected: {0}", args.Entity);
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.RemoteEntityConnected"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnRemoteEntityConnected(object sender, RemoteEntityConnectedEventArgs args)
        {
            LogManager.Write(LogMessageType.Verbose, "Remote entity connected: {0}", args.Entity);
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.RemoteEntityRemoved"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnRemoteEntityRemoved(object sender, RemoteEntityRemovedEventArgs args)
        {
            var entity = args.Entity;
            LogManager.Write(LogMessageType.Verbose, "Remote entity removed: {0}", entity);
            entity.Connected -= OnRemoteEntityConnected;
            entity.Disconnected -= OnRemoteEntityDisconnected;
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.RemoteEntityFound"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnRemoteEntityFound(object sender, RemoteEntityFoundEventArgs args)
        {
            var entity = args.Entity;
            LogManager.Write(LogMessageType.Verbose, "Remote entity found: {0}", entity);
            entity.Connected += OnRemoteEntityConnected;
            entity.Disconnected += OnRemoteEntityDisconnected;
        }

        /// <summary>
        /// Handles the <see cref="RemoteableEntitySystem.EntityAdded"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnEntityAdded(object sender, EntityAddedEventArgs args)
        {
            if (args.Entity is RemoteableEntity rentity)
            {
                rentity.DesynchronizationHandler = OnEntityDesynchronized;
                rentity.InitializationStarted += OnInitializationStarted;
                rentity.InitializationFailed += OnInitializationFailed;
                rentity.InitializationAborted += OnInitializationAborted;
                rentity.InitializationSucceeded += OnInitializationSucceeded;
                rentity.RealignStarted += OnRealignStarted;
                rentity.RealignSucceeded += OnRealignSucceeded;
                rentity.RealignFailed += OnRealignFailed;
                rentity.RealignAborted += OnRealignAborted;
                rentity.LinkUp += OnLinkUp;
                rentity.LinkDown += OnLinkDown;
            }
        }


        /// <summary>
        /// Handles the <see cref="RemoteableEntitySystem.EntityRemoved"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnEntityRemoved(object sender, EntityRemovedEventArgs args)
        {
            if (args.Entity is RemoteableEntity rentity)
            {
                rentity.DesynchronizationHandler = null;
                rentity.InitializationStarted -= OnInitializationStarted;
                rentity.InitializationFailed -= OnInitializationFailed;
                rentity.InitializationAborted -= OnInitializationAborted;
                rentity.InitializationSucceeded -= OnInitializationSucceeded;
                rentity.RealignStarted -= OnRealignStarted;
                rentity.RealignSucceeded -= OnRealignSucceeded;
                rentity.RealignFailed -= OnRealignFailed;
                rentity.RealignAborted -= OnRealignAborted;
                rentity.LinkUp -= OnLinkUp;
                rentity.LinkDown -= OnLinkDown;
            }
        }

        /// <summary>
        /// Handles the <see cref="BaseEntity.Desynchronized"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnEntityDesynchronized(object sender, DesynchronizedEventArgs args)
        {
            var entity = (RemoteableEntity)sender;
            LogDesynchronizations(entity, args.Entries);

            var details = string.Empty;

            var format = LocalizationManager.GetResource<string>(Helper.LocalizationSource,
                TextKeys.RequestActionAfterDesynchronizationFormat)!;

            var message = string.Format(format, entity.Name, args.Entries.Count(), details);
            var shouldRealign = IoC.Get<ShowMessageBox>();
            if (!args.Handled && shouldRealign(message,
                    LocalizationManager.GetResource<string>(Helper.LocalizationSource,
                        TextKeys.RealignCurrentStateUsingExpectedQuestion)!,
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                args.Realign = true;
            }

            LogManager.Write(LogMessageType.Information,
                "Entity {0}: recovering from desynchronization {1}",
                entity, args.Realign.HasValue && args.Realign.Value ? "using Realign procedure" : "updating local values");
        }

        /// <summary>
        /// Handles the <see cref="RemoteableEntity.InitializationStarted"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnInitializationStarted(object sender, InitializationStartedEventArgs args)
        {
            LogManager.Write(LogMessageType.Information,
                "Entity {0}: initialization started", args.Entity);
        }

        /// <summary>
        /// Handles the <see cref="RemoteableEntity.RealignStarted"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnRealignStarted(object sender, RealignStartedEventArgs args)
        {
            LogManager.Write(LogMessageType.Information,
                "Entity {0}: realign started", args.Entity);
        }

        /// <summary>
        /// Handles the <see cref="RemoteableEntity.InitializationFailed"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnInitializationFailed(object sender, InitializationFailedEventArgs args)
        {
            LogManager.Write(LogMessageType.Error,
                "Entity {0}: initialization failed", args.Entity);
        }

        /// <summary>
        /// Handles the <see cref="RemoteableEntity.InitializationAborted"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnInitializationAborted(object sender, InitializationAbortedEventArgs args)
        {
            LogManager.Write(LogMessageType.Error,
                "Entity {0}: initialization aborted", args.Entity);
        }

        /// <summary>
        /// Handles the <see cref="RemoteableEntity.InitializationSucceeded"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnInitializationSucceeded(object sender, InitializationSucceededEventArgs args)
        {
            LogManager.Write(LogMessageType.Information,
                "Entity {0}: initialization completed successfully", args.Entity);
        }

        /// <summary>
        /// Handles the <see cref="RemoteableEntity.RealignAborted"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnRealignAborted(object sender, RealignAbortedEventArgs args)
        {
            LogManager.Write(LogMessageType.Error,
                "Entity {0}: realign aborted", args.Entity);
        }

        /// <summary>
        /// Handles the <see cref="RemoteableEntity.RealignFailed"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnRealignFailed(object sender, RealignFailedEventArgs args)
        {
            LogManager.Write(LogMessageType.Error,
                $"Entity {args.Entity}: realign failed ({args.Command})");
        }

        /// <summary>
        /// Handles the <see cref="RemoteableEntity.RealignSucceeded"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnRealignSucceeded(object sender, RealignSucceededEventArgs args)
        {
            LogManager.Write(LogMessageType.Information,
                "Entity {0}: realign succeeded", args.Entity);
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.LinkManagerAdded"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnLinkManagerAdded(object sender, LinkManagerAddedEventArgs args)
        {
            LogManager.Write(LogMessageType.Information, "Link manager {0} has been added", args.Manager.UniqueId);

            args.Manager.Started += OnLinkManagerStarted;
            args.Manager.Stopped += OnLinkManagerStopped;
        }

        /// <summary>
        /// Handles the <see cref="CommunicationManager.LinkManagerRemoved"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnLinkManagerRemoved(object sender, LinkManagerRemovedEventArgs args)
        {
            args.Manager.Started -= OnLinkManagerStarted;
            args.Manager.Stopped -= OnLinkManagerStopped;

            LogManager.Write(LogMessageType.Information, "Link manager {0} has been removed", args.Manager.UniqueId);
        }

        /// <summary>
        /// Handles the <see cref="LinkManager.Started"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnLinkManagerStarted(object sender, LinkManagerStartedEventArgs args)
        {
            LogManager.Write(LogMessageType.Information, "Link manager {0} has been started", args.Manager.UniqueId);
        }

        /// <summary>
        /// Handles the <see cref="LinkManager.Stopped"/> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        private void OnLinkManagerStopped(object sender, LinkManagerStoppedEventArgs args)
        {
            LogManager.Write(LogMessageType.Information, "Link manager {0} has been stopped", args.Manager.UniqueId);
        }

        private void OnDesync(object sender, object e)
        {
            var showDesynchWindow = IoC.Get<ShowDesyncCloudWindow>();
            showDesynchWindow(e, LocalizationManager.GetResource<string>(Helper.LocalizationSource,
                TextKeys.RealignCurrentStateUsingExpectedQuestion)!);
        }

        /// <summary>
        /// Attaches to several events.
        /// </summary>
        private void AttachEvents()
        {
            var audioSystem = AudioSystem;

            audioSystem.CommunicationManager.LinkManagerAdded += OnLinkManagerAdded;
            audioSystem.CommunicationManager.LinkManagerRemoved += OnLinkManagerRemoved;

            audioSystem.CommunicationManager.RemoteEntityFound += OnRemoteEntityFound;
            audioSystem.CommunicationManager.RemoteEntityRemoved += OnRemoteEntityRemoved;
            
            audioSystem.CommunicationManager.BufferFlushed += OnBufferFlushed;
            audioSystem.CommunicationManager.InvalidMessageReceived += OnInvalidMessageReceived;

            audioSystem.CommunicationManager.MessageReceived += OnMessageReceived;
            audioSystem.CommunicationManager.MessageSent += OnMessageSent;
            audioSystem.CommunicationManager.MessageSendFailed += OnMessageSendFailed;
            audioSystem.CommunicationManager.MessageIgnored += OnMessageIgnored;
            audioSystem.CommunicationManager.MessageDiscarded += OnMessageDiscarded;
            audioSystem.CommunicationManager.UntranslatableMessageReceived += OnUntranslatableMessageReceived;
            
            audioSystem.CommunicationManager.RequestMessageTimedOut += OnRequestMessageTimedOut;
            audioSystem.CommunicationManager.RequestMessageFailed += OnRequestMessageFailed;

            audioSystem.EntityAdded += OnEntityAdded;
            audioSystem.EntityRemoved += OnEntityRemoved;
        }


        /// <summary>
        /// Ensures availability of a translation for <paramref name="culture"/>.
        /// If the translation is not available, the <see cref="ICultureHost.DefaultCulture"/> is returned.
        /// </summary>
        /// <param name="cultureHost">The culture host.</param>
        /// <param name="culture">The desired culture.</param>
        /// <returns>Returns <paramref name="culture"/> is translation is available; otherwise, returns the default host culture.</returns>
        private CultureInfo EnsureCulture(ICultureHost cultureHost, CultureInfo culture)
        {
            var assembly = typeof(Host).Assembly;

            var availableCultures = assembly.GetAvailableLocalizationCultures(SearchOption.AllDirectories);

            if (availableCultures.Contains(culture))
            {
                return culture;
            }

            LogManager.Write(LogMessageType.Information,
                $"No translation available for {culture.Name}, falling back to {cultureHost.DefaultCulture}");

            return cultureHost.DefaultCulture!;
        }

        
        /// <summary>
        /// Gets the Armonia version.
        /// </summary>
        private Version getArmoniaVersion()
        {
            return Version.Parse(FileVersionInfo.GetVersionInfo(Path.Combine(ArmoniaPath!, ARMONIA_EXE_FILE)).FileVersion);
        }

        /// <summary>
        /// Gets the information required for initializing the application culture from <paramref name="cultureName"/>.
        /// </summary>
        /// <param name="cultureName">The desired culture name.</param>
        /// <returns>The culture information.</returns>
        private static CultureInfo GetCultureInfo(string cultureName)
        {
            if (!string.IsNullOrEmpty(cultureName))
            {
                return CultureInfo.GetCultureInfo(cultureName);
            }

            return Thread.CurrentThread.CurrentCulture;
        }

        /// <summary>
        /// Gets the configured IP endpoint information.
        /// </summary>
        /// <param name="address">An explicit address specification or <see langword="null"/> to resolve from settings.</param>
        /// <param name="port">An explicit port specification or <see langword="null"/> to resolve from settings.</param>
        /// <returns>The configured endpoint information.</returns>
        private IPEndPoint GetIPEndPoint(IPAddress? address = null, int? port = null)
        {
            IPAddress? ipAddress = null;
            int? ipPort = null;

            if (address is null)
            {
                var addressText = Settings.Default.IPAddress;

                if (!string.IsNullOrEmpty(addressText) && !IPAddress.TryParse(addressText, out ipAddress))
                {
                    LogManager.Write(LogMessageType.Warning, "Invalid IP endpoint address ({0})", addressText);
                }
            }
            else
            {
                ipAddress = address;
            }

            var portText = Settings.Default.UDPPort;

            if (port != null)
            {
                portText = port.ToString();
            }

            if (!string.IsNullOrEmpty(portText))
            {
                if (int.TryParse(portText, out var parsedPort))
                {
                    ipPort = parsedPort;
                }
                else
                {
                    LogManager.Write(LogMessageType.Warning, "Invalid IP endpoint port ({0})", portText);
                }
            }

            return new IPEndPoint(ipAddress ?? m_defaultAddress, ipPort ?? DEFAULT_PORT);
        }

        /// <summary>
        /// Gets the configured serial port name.
        /// </summary>
        /// <returns>The configured serial port name.</returns>
        private string? GetSerialPort()
        {
            var trimmed = Settings.Default.SerialPort.Trim();

            if (string.IsNullOrEmpty(trimmed))
                return null;

            var port = trimmed.ToUpper();
            if (!port.StartsWith("COM") ||
                !int.TryParse(port.Substring(3, port.Length - 3), out var _))
            {
                LogManager.Write(LogMessageType.Warning, "Invalid serial port name ({0})", port);
                return null;
            }

            return port;
        }

        /// <summary>
        /// Imports a multiway speaker preset.
        /// </summary>
        /// <param name="path">The file name.</param>
        /// <param name="dataType">The requested data type.</param>
        /// <param name="data">The returned data.</param>
        /// <returns>A value indicating whether loading was successful.</returns>
        private static bool importSpeakerV2(string path, Type dataType, out object? data)
        {
            Dictionary<string, string>? dict;
            using (SpeakerV2Reader reader = new SpeakerV2Reader(path, false))
            {
                if (!reader.TryRead(out dict))
                {
                    data = null;
                    return false;
                }
            }

            data = SpeakerV2Helper.DictionaryToSpeakerConfiguration(dict);

            return data != null;
        }

        /// <summary>
        /// Initializes the audio system.
        /// </summary>
        private void InitializeAudioSystem()
        {
            var minProbeDelay = Settings.Default.MinProbeDelay.ClampMin(TimeSpan.Zero);
            var minInvokeDelay = Settings.Default.MinInvokeDelay.ClampMin(TimeSpan.Zero);
            var priorities = Settings.Default.PrioritiesCount.ClampMin(3);
            var unhandeledThreshold = Settings.Default.UnhandledThreshold.ClampMin(500);


            LogManager.Write(LogMessageType.Information, "Creating audio system ({0}, {1}, {2}, {3})",
                minProbeDelay, minInvokeDelay, priorities, unhandeledThreshold);
            AudioSystem = new AudioSystem(minProbeDelay, minInvokeDelay, priorities, unhandeledThreshold);

            AttachEvents();

            InitializeLinkManagers();
        }

        /// <summary>
        /// Initializes the link managers
        /// </summary>
        private void InitializeLinkManagers()
        {
            var selectedNIC = Settings.Default.SelectedNIC;

            #region Network

            var adapters = NetworkInterface.GetAllNetworkInterfaces().Where(current =>
                        current.Id == selectedNIC || selectedNIC == "ALL" || string.IsNullOrEmpty(selectedNIC))
                    .Where(current => current.OperationalStatus == OperationalStatus.Up &&
                     (current.NetworkInterfaceType == NetworkInterfaceType.Ethernet || current.NetworkInterfaceType == NetworkInterfaceType.Wireless80211));

            foreach (var adapter in adapters)
            {
                var addrs = adapter.GetIPProperties()
                .UnicastAddresses.Where(a => a != null && a.Address != null && a.Address.AddressFamily == AddressFamily.InterNetwork);

                foreach (var addr in addrs)
                {
                    var udpLinkManager = new UdpLinkManager(
                           GetIPEndPoint(addr.Address), REMOTE_PORT, addr.IPv4Mask, adapter.GetPhysicalAddress().ToString(":"));
                    AudioSystem.CommunicationManager.AddLinkManager(udpLinkManager);

                    var zmqLinkManager = new ZmqLinkManager(
                           GetIPEndPoint(addr.Address, 7777), 8004, addr.IPv4Mask, adapter.GetPhysicalAddress().ToString(":"));
                    AudioSystem.CommunicationManager.AddLinkManager(zmqLinkManager);
                }
            }

            #endregion

            #region Serial

            var port = GetSerialPort();
            if (!string.IsNullOrEmpty(port))
            {
                var serialManager = new SerialLinkManager(port);
                AudioSystem.CommunicationManager.AddLinkManager(serialManager);
            }

            #endregion
        }

        /// <summary>
        /// Logs desynchronizations.
        /// </summary>
        /// <param name="entity">The relevant entity</param>
        /// <param name="entries">The desynchronized entries</param>
        private void LogDesynchronizations(RemoteableEntity entity, IEnumerable<DesynchronizationEntry> entries)
        {
            LogManager.Write(LogMessageType.Information,
                "Entity {0}: local state desynchronized from remote (States: {1}), prompted user for action...", entity, entries.Count());
            var builder = new StringBuilder();

            builder.AppendFormat("Entity {0} desynchronized state list:", entity);
            builder.AppendLine();

            foreach (var entry in entries)
            {
                builder.AppendFormat("\t\t- {0} ({1} != {2})", entry.Description, entry.LocalValue, entry.RemoteValue);
                builder.AppendLine();
            }

            LogManager.Write(LogMessageType.Verbose, builder.ToString());
        }

        #endregion

        #region Protected Methods

        /// <inheritdoc/>
        protected override void InnerStartup(string[] args)
        {
            InitializeAudioSystem();
            InitializeRemoteControl();

            var cultureHost = IoC.Get<ICultureHost>();

            // Initial culture
            cultureHost.Culture = EnsureCulture(cultureHost, GetCultureInfo(Settings.Default.Culture));

            IoC.Get<ICloudDataManager>().OnDesync += OnDesync;

            base.InnerStartup(args);
        }

        /// <inheritdoc/>
        protected override bool IsPluginTypeSupported(PluginToken token)
        {
            return typeof(CustomEntityModelPlugin).IsAssignableFrom(token.BaseType)
                || typeof(ProtocolHandlerPlugin).IsAssignableFrom(token.BaseType)
                || typeof(EntityModelPlugin).IsAssignableFrom(token.BaseType)
                || typeof(FeaturePlugin).IsAssignableFrom(token.BaseType)
                || typeof(SkinPlugin).IsAssignableFrom(token.BaseType)
                || typeof(WPFPlugin).IsAssignableFrom(token.BaseType);
        }

        /// <inheritdoc/>
        protected override void LogAdditionalMachineInformation()
        {
            try
            {
                var adapters = NetworkInterfaceHelper.GetAllNetworkInterfaces().Where(current =>
                            current.OperationalStatus == OperationalStatus.Up &&
                             (current.NetworkInterfaceType == NetworkInterfaceType.Ethernet || current.NetworkInterfaceType == NetworkInterfaceType.Wireless80211));

                foreach (var adapter in adapters)
                {
                    LogManager.Write(LogMessageType.Information, "Network : {0}", adapter.ToInfoString());
                }
            }
            catch (Exception ex)
            {
                LogManager.Write(LogMessageType.Warning, "Could not enumerate network interfaces{0}", Environment.NewLine + ex);
            }

            try
            {
                var ports = SerialPort.GetPortNames();
                foreach (var port in ports)
                {
                    LogManager.Write(LogMessageType.Information, "COM port: {0}", port);
                }
            }
            catch (Exception ex)
            {
                LogManager.Write(LogMessageType.Warning, "Could not enumerate serial ports{0}", Environment.NewLine + ex);
            }

            base.LogAdditionalMachineInformation();
        }

        #endregion

        public void InitializeRemoteControl()
        {
            RemoteController.RemoteController.MessageReceived += RemoteController_MessageReceived;
            RemoteController.RemoteController.StartWebServer();
        }

        #region IAudioSystem Interface

        public void SetSelectedCOM(NICDetails NICId)
        {
            if (NICId is not null)
            {
                foreach (var linkManager in AudioSystem.CommunicationManager.LinkManagers.Values.ToArray())
                {
                    AudioSystem.CommunicationManager.RemoveLinkManager(linkManager);
                }

                Settings.Default.SerialPort = NICId.ID;
                Settings.Default.Save();

                InitializeLinkManagers();
            }
        }
        
        public void SetSelectedNIC(NICDetails NICId)
        {
            if (NICId is not null)
            {
                foreach (var linkManager in AudioSystem.CommunicationManager.LinkManagers.Values.ToArray())
                {
                    AudioSystem.CommunicationManager.RemoveLinkManager(linkManager);
                }

                Settings.Default.SelectedNIC = NICId.ID;
                Settings.Default.Save();

                InitializeLinkManagers();
            }
        }
        #endregion

        #region IShell Implementation
        
        public override void Shutdown(int exitCode, bool isForceful)
        {
            Bootstrapper<IShell, Host>.Shutdown(exitCode, isForceful);
        }

        #endregion

        /// <summary>
        /// Pauses the comminication by closing all links
        /// </summary>
        public void PauseCommunication()
        {
            LogManager.WriteInformation("[Host] PauseCommunication called");
            AudioSystem.CommunicationManager.Stop();
            foreach (var linkManager in AudioSystem.CommunicationManager.LinkManagers.Values.ToArray())
            {
                AudioSystem.CommunicationManager.RemoveLinkManager(linkManager);
            }
        }

        /// <summary>
        /// Starts the comminication by initializating all links
        /// </summary>
        public void StartCommunication()
        {
            LogManager.WriteInformation("[Host] StartCommunication called");
            AudioSystem.CommunicationManager.Start();
            InitializeLinkManagers();
        }


        /// <summary>
        /// Sends a message to remote control via JSON
        /// </summary>
        /// <param name="msg"></param>
        public void Send(BaseResponse msg)
        {
            RemoteController.RemoteController.Send(JsonConvert.SerializeObject(msg));
        }

        #region IEntitySystemProvider Interface

        BaseEntitySystem IEntitySystemProvider.EntitySystem => EntitySystem;

        public AudioSystem EntitySystem => AudioSystem;
       
        AudioSystem IEntitySystemProvider<AudioSystem>.EntitySystem => AudioSystem;

        #endregion
    }
}
