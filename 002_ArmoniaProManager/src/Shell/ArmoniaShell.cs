/*
 * Gives the application shell a single, lazily created instance whose screen, conductor and shell
 * state are mostly plain auto-properties and events. The login window and the blur flag are handed
 * to services resolved from the Caliburn.Micro IoC container on every call. Setters marked private
 * can be changed only from inside this class.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Armonia.UI.Menu;
using Armonia.UI.Options;
using Armonia.UI.Shell;
using Armonia.UI.StatusBar;
using Caliburn.Micro;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.ComponentModel;
using PowersoftSDK.Events;
using PowersoftSDK.MVVM.Windows.Interfaces;

namespace ArmoniaProManager.Shell {
  public partial class ArmoniaShell : IShell {
    #region Singleton-related

    private static ArmoniaShell m_istance;

    /// <summary>
    /// Private, so callers outside the class obtain the object only through Istance.
    /// </summary>
    private ArmoniaShell() {}

    public static ArmoniaShell Istance {
      // The first read creates the instance and stores it in m_istance, and later reads return
      // that stored object.
      get { return m_istance ?? (m_istance = new ArmoniaShell()); }
    }

    #endregion

    #region IScreen Members

    public string DisplayName { get; set; }

    public bool IsActive { get; private set; }

    public event EventHandler<ActivationEventArgs> Activated;

    public event EventHandler<DeactivationEventArgs> AttemptingDeactivation;

    public event EventHandler<DeactivationEventArgs> Deactivated;

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    public bool IsNotifying { get; set; }

    #endregion

    #region IConductor<IShellPane> Members

    /// <summary>
    /// This explicit IParent implementation forwards to the class's own GetChildren.
    /// </summary>
    System.Collections.IEnumerable IParent.GetChildren() {
      return GetChildren();
    }

    public event EventHandler<ActivationProcessedEventArgs> ActivationProcessed;

    #endregion

    #region IHaveImageResource Members

    public Uri ImageUri { get; set; }

    #endregion

    #region IShell Members

    public bool CanExportSnapshot(IEnumerable<Object> sources) {
      // Returns false whatever sources contains, so this method never allows a snapshot export.
      return false;
    }

    public void ShowPowersoftLoginWindow() {
      IoC.Get<IProManWindowManager>().ShowPowersoftLoginBox();
    }
    #endregion

    #region IShell's Properties

    public event EventHandler<EventArgsWrapper<IEnumerable<Object>>> OnCopy;
    public event EventHandler<EventArgsWrapper<IEnumerable<Object>>> OnPaste;
    public bool IsBusy { get; private set; }
    public bool IsAutoTestRunning { get; set; }
    public BindableCollection<IShellPane> Panes { get; private set; }
    public IStatusBar StatusBar { get; private set; }
    public IOptionsPane OptionsPane { get; private set; }
    public IShellPane SelectedPane { get; set; }
    public IMainShellPane MainSystemPane { get; private set; }
    public event EventHandler<PropertyChangingEventArgs<object>> PropertyChanging;
    public IAudioPluginHost AudioHost { get; private set; }
    public IMenu Menu { get; private set; }
    public bool LockUserInteraction { get; set; }
    public string LastPreviewPath { get; private set; }

    public bool ShowBlur {
      // There is no local field here. Each get and set resolves the SDK shell from the container,
      // so the flag's value is held by that object.
      get { return IoC.Get<PowersoftSDK.UI.Shell.IShell>().ShowBlur; }
      set { IoC.Get<PowersoftSDK.UI.Shell.IShell>().ShowBlur = value; }
    }

    #endregion
  }
}
