// Stand-in for the vendor SDK namespace Armonia.UI.Shell, which can't be had: the shell contract of the Armonia views, only the members this project calls.
using System;
using System.Collections.Generic;
using Armonia.UI.Menu;
using Armonia.UI.Options;
using Armonia.UI.StatusBar;
using Caliburn.Micro;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.ComponentModel;
using PowersoftSDK.Events;
using PowersoftSDK.UI;

namespace Armonia.UI.Shell;

public interface IShellPane { }

public interface IMainShellPane : IShellPane { }

public interface IShell : IScreen, IConductor, IParent<IShellPane>, IHaveImageResource
{
    bool CanExportSnapshot(IEnumerable<object> sources);
    void ShowPowersoftLoginWindow();
    event EventHandler<EventArgsWrapper<IEnumerable<object>>> OnCopy;
    event EventHandler<EventArgsWrapper<IEnumerable<object>>> OnPaste;
    event EventHandler<PropertyChangingEventArgs<object>> PropertyChanging;
    bool IsBusy { get; }
    bool IsAutoTestRunning { get; set; }
    BindableCollection<IShellPane> Panes { get; }
    IStatusBar StatusBar { get; }
    IOptionsPane OptionsPane { get; }
    IShellPane SelectedPane { get; set; }
    IMainShellPane MainSystemPane { get; }
    IAudioPluginHost AudioHost { get; }
    IMenu Menu { get; }
    bool LockUserInteraction { get; set; }
    string LastPreviewPath { get; }
    bool ShowBlur { get; set; }
}
