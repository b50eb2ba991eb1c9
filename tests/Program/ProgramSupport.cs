using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ArmoniaProManager.DataManager;
using ArmoniaProManager.Framework;
using ArmoniaProManager.Model;
using ArmoniaProManager.Plugin.CustomModelBuilder;
using ArmoniaProManager.Plugin.DSPInit;
using Caliburn.Micro;
using PowersoftSDK.Diagnostics.Logging;
using FileTypeManager = PowersoftSDK.IO.FileTypeManager;
using PowersoftSDK.WebSDK.OEM;
using Xunit;
using Controller = ArmoniaProManager.RemoteController.RemoteController;

namespace ArmoniaProManager.Tests.Program
{
    internal static class ProgramSupport
    {
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

        // IoC answers as the bootstrapper's container does: with the first service given that is of the type asked for.
        internal static void Services(params object[] services) => IoC.GetInstance = (type, key) => services.FirstOrDefault(type.IsInstanceOfType);

        // Starts a host as the bootstrapper does (services given first), with no plug-in in its folder.
        internal static Host StartHost(params object[] services) => StartHost(false, services);

        // Starts a host as the bootstrapper does, with the plug-ins in its folder as the build puts them there.
        internal static Host StartHostWithPlugins(params object[] services) => StartHost(true, services);

        // Only the host started last hears the remote controller and the cloud's desync.
        static Host StartHost(bool withPlugins, object[] services)
        {
            PluginFolder(withPlugins);
            StopRemoteController();
            Field(typeof(Controller), "MessageReceived").SetValue(null, null);
            Field(typeof(CloudService), "Desync").SetValue(CloudService.Istance, null);
            Services(services.Concat(new object[] { CultureHost.Instance, CloudDataManager.Istance, ProManagerLoginManager.Instance, new PowersoftSDK.UI.ViewModels.Shell.Shell(null, null, null) }).ToArray());
            var host = new Host(new ProManagerAppInfo(), FileTypeManager.Default);
            host.Startup(new string[0]);
            return host;
        }

        // The program's plug-in folder beside it: the two plug-ins and the SDK's custom models plug-in, as the build puts them there, or none.
        internal static void PluginFolder(bool withPlugins)
        {
            var folder = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "Plugins");
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            if (!withPlugins) return;
            Directory.CreateDirectory(folder);
            foreach (var plugin in new[] { typeof(DSPInitPlugin).Assembly, typeof(CustomModelBuilder).Assembly, typeof(PowersoftSDK.Audio.CustomModels.CustomModelsPlugin).Assembly })
                File.Copy(plugin.Location, Path.Combine(folder, Path.GetFileName(plugin.Location)));
        }

        // The server sets Running on its own thread, so a Stop() before that is lost: wait for it, then for the thread to let the port go.
        internal static void StopRemoteController()
        {
            var worker = (Thread)Field(typeof(Controller), "m_workerThread").GetValue(null);
            if (worker == null || !worker.IsAlive) return;
            SpinWait.SpinUntil(() => Controller.Running || !worker.IsAlive, 5000);
            Controller.Stop();
            Assert.True(worker.Join(5000));
        }

        internal static FieldInfo Field(Type type, string name) => type.GetField(name, Members) ?? Field(type.BaseType, name);

        internal static object Call(object target, string method, params object[] args) => target.GetType().GetMethod(method, Members).Invoke(target, args);

        // Raises an event as its owner (a stand-in with no member for it) would.
        internal static void Raise(object source, string name, params object[] args) => ((Delegate)Field(source.GetType(), name).GetValue(source))?.DynamicInvoke(args);

        // Catches what the program logs while it is in use.
        internal sealed class Log : LogWriterManager, ILogWriter, IDisposable
        {
            readonly ILogWriterManager m_previous = Current;
            readonly List<string> m_lines = new();

            public Log()
            {
                GlobalFilter = (LogMessageFilter)ushort.MaxValue;
                Add(this);
                Current = this;
            }

            public string[] Lines { get { lock (m_lines) return m_lines.ToArray(); } }

            void ILogWriter.Write(LogMessageType type, string message) { lock (m_lines) m_lines.Add($"{type} {message}"); }

            public void Dispose() => Current = m_previous;
        }
    }
}
