/*
 * Implements the shell's screen and conductor members by hand: activation flags and events,
 * property notification, and pane selection over Panes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Armonia.UI.Shell;
using Caliburn.Micro;

namespace ArmoniaProManager.Shell {
  public partial class ArmoniaShell {
    #region IScreen Members

    public void Activate() {
      // Repeated calls do nothing, so Activated fires once for each change from inactive to
      // active.
      if (IsActive) return;
      IsActive = true;
      Activated?.Invoke(this, new ActivationEventArgs());
    }

    public void Deactivate(bool close) {
      // Deactivate has no such guard: it raises both events on every call, even when the shell is
      // already inactive.
      AttemptingDeactivation?.Invoke(this, new DeactivationEventArgs { WasClosed = close });
      IsActive = false;
      Deactivated?.Invoke(this, new DeactivationEventArgs { WasClosed = close });
    }

    public void CanClose(Action<bool> callback) {
      callback(true);
    }

    public void TryClose(bool? dialogResult = null) {
      Deactivate(true);
    }

    public void NotifyOfPropertyChange(string propertyName) {
      if (IsNotifying) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void Refresh() {
      // An empty property name signals that all properties changed.
      NotifyOfPropertyChange(string.Empty);
    }

    #endregion

    #region IConductor<IShellPane> Members

    public IEnumerable<IShellPane> GetChildren() {
      return (IEnumerable<IShellPane>)Panes ?? new IShellPane[0];
    }

    public void ActivateItem(object item) {
      SelectedPane = item as IShellPane;
      // Success is false when the item is not an IShellPane, and SelectedPane then becomes null.
      ActivationProcessed?.Invoke(this, new ActivationProcessedEventArgs { Item = item, Success = SelectedPane != null });
    }

    public void DeactivateItem(object item, bool close) {
      if (close && item is IShellPane pane) Panes?.Remove(pane);
      if (ReferenceEquals(SelectedPane, item)) SelectedPane = null;
    }

    #endregion
  }
}
