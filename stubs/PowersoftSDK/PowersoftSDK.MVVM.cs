// Stand-in for the vendor SDK namespace PowersoftSDK.MVVM, which can't be had: the bootstrapper and dialog results, only the members this project calls.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using Caliburn.Micro;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Interfaces;

namespace PowersoftSDK.MVVM;

public interface ILocalized { CultureInfo Culture { get; } }

public class SelectedPathDialogResult
{
    public SelectedPathDialogResult(string filter) : this(filter, -1, new string[0]) { }
    public SelectedPathDialogResult(string filter, int filterIndex, string[] selectedPaths) { Filter = filter; FilterIndex = filterIndex; SelectedPaths = selectedPaths ?? new string[0]; }
    public string Filter { get; }
    public int FilterIndex { get; }
    public string[] SelectedPaths { get; }
}

public abstract class Bootstrapper<TShell, THost> : BootstrapperBase where THost : global::PowersoftSDK.MVVM.BaseHostApplication.WithPlugins
{
    protected Bootstrapper() : base(true) { }

    protected CompositionContainer Container { get; private set; }
    protected IApplicationInfo AppInfo { get; private set; }
    protected THost Host { get; private set; }

    protected virtual ILogWriterManager InitializeLogWriterManager() => null;

    protected virtual void InitializeRuntime()
    {
        ViewLocator.NameTransformer.AddRule(@"^(?<ns>.*)\.ViewModels\.(?<name>.+)$", "${ns}.Views.${name}");
        var locate = ViewLocator.LocateTypeForModelType;
        ViewLocator.LocateTypeForModelType = (type, location, context) => locate(type, location, context)
            ?? (type.BaseType != null && type.BaseType != typeof(object) ? ViewLocator.LocateTypeForModelType(type.BaseType, location, context) : null);
    }

    protected virtual IEnumerable<Assembly> GetAssembliesForAssemblySource() { yield return GetType().Assembly; }
    protected virtual void BeforeConfigure() { }
    protected virtual void AfterConfigure() { }
    protected abstract IApplicationInfo InitializeAppInfo();
    protected abstract THost InitializeHost();

    protected virtual void ConfigureServiceProviderBatch(CompositionBatch batch)
    {
        batch.AddExportedValue(Host);
        batch.AddExportedValue(AppInfo);
    }

    protected virtual void ConfigureIoCDependantServiceProviderBatch(CompositionBatch batch) { }

    protected virtual void OnStartingUp(object sender, StartupEventArgs e) => Host.Startup(e.Args);

    protected virtual void ShowStartupViews() => DisplayRootViewFor<TShell>();

    protected override IEnumerable<Assembly> SelectAssemblies() => GetAssembliesForAssemblySource().Distinct();

    protected override void Configure()
    {
        LogWriterManager.Current = InitializeLogWriterManager();
        InitializeRuntime();
        AppInfo = InitializeAppInfo();
        Host = InitializeHost();
        BeforeConfigure();
        Container = new CompositionContainer(new AggregateCatalog(AssemblySource.Instance.Select(a => new AssemblyCatalog(a))));
        var batch = new CompositionBatch();
        ConfigureServiceProviderBatch(batch);
        Container.Compose(batch);
        IoC.GetInstance = GetInstance;
        IoC.GetAllInstances = GetAllInstances;
        IoC.BuildUp = BuildUp;
        batch = new CompositionBatch();
        ConfigureIoCDependantServiceProviderBatch(batch);
        Container.Compose(batch);
        AfterConfigure();
    }

    protected override object GetInstance(Type service, string key)
    {
        var contract = string.IsNullOrEmpty(key) ? AttributedModelServices.GetContractName(service) : key;
        return GetExportedValues(service, contract).FirstOrDefault() ?? throw new InvalidOperationException($"Could not locate any instances of contract {contract}.");
    }

    protected override IEnumerable<object> GetAllInstances(Type service) => GetExportedValues(service, AttributedModelServices.GetContractName(service));

    private IEnumerable<object> GetExportedValues(Type service, string contract) =>
        Container.GetExportedValues<object>(contract).Select(value => value is ExportedDelegate method && typeof(Delegate).IsAssignableFrom(service) ? method.CreateDelegate(service) : value);

    protected override void BuildUp(object instance) => Container.SatisfyImportsOnce(instance);

    protected override void OnStartup(object sender, StartupEventArgs e)
    {
        OnStartingUp(sender, e);
        ShowStartupViews();
    }

    public static void Shutdown(int exitCode, bool isForceful)
    {
        if (isForceful) Environment.Exit(exitCode);
        Execute.OnUIThread(() => Application.Current?.Shutdown(exitCode));
    }

    public abstract class WithPlugins : Bootstrapper<TShell, THost>
    {
        public abstract class WithSplashScreen<TSplash> : WithPlugins
        {
            protected override void ShowStartupViews()
            {
                var shutdownMode = Application.ShutdownMode;
                Application.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                IoC.Get<IWindowManager>().ShowDialog(IoC.Get<TSplash>());
                base.ShowStartupViews();
                Application.ShutdownMode = shutdownMode;
            }
        }
    }
}
