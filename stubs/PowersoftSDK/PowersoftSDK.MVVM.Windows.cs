// Stand-in for the vendor SDK namespace PowersoftSDK.MVVM.Windows, which can't be had: the window and dialog service, only the members this project calls.
using System;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using PowersoftSDK.Globalization;
using PowersoftSDK.MVVM.SelectPathDialog;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.MVVM.Windows.MessageBoxes;
using PowersoftSDK.UI;
using PowersoftSDK.Windows.Dialogs;

namespace PowersoftSDK.MVVM.Windows;

public delegate MessageBoxResult ShowMessageBox(string message, string title = null, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Asterisk, MessageBoxResult defaultResult = MessageBoxResult.OK);
public delegate AdvancedMessageBoxResult ShowAdvancedMessageBox(string message, string title = null, AdvancedMessageBoxButton buttons = AdvancedMessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Asterisk, AdvancedMessageBoxResult defaultResult = AdvancedMessageBoxResult.OK);
public delegate void ShowLocalizedDownloadStatusMessage(bool downloadInProgress, bool downloadIsIndeterminate, int downloadPercentage, LocalizationSource source, string key, params object[] args);
public delegate void ShowDesyncCloudWindow(object item, string title = null);

public class WindowManagerEx : WindowManager, IWindowManagerEx
{
    public virtual bool? ShowDialog(object rootModel, object context = null) => base.ShowDialog(rootModel, context, null);

    public virtual void ShowWindow(object rootModel, object context = null) => base.ShowWindow(rootModel, context, null);

    public void ShowWindowFromViewModel<T>(T viewModel, Action<T> callback = null, object context = null) => ShowWindowFromViewModel(null, viewModel, callback, context);

    public void ShowWindowFromViewModel<T>(object rootViewModel, T viewModel, Action<T> callback = null, object context = null)
    {
        if (viewModel == null) return;
        Execute.OnUIThread(() =>
        {
            ShowDialog(viewModel, context);
            callback?.Invoke(viewModel);
        });
    }

    public void ShowViewFromViewModel(object rootViewModel, object viewModel, Action<object> callback = null, object context = null) =>
        ShowWindowFromViewModel(rootViewModel, viewModel, callback, context);

    public static object CreatePathDialog(SelectPathDialogOptions options) => options.Mode switch
    {
        SelectPathDialogMode.Directory => new FolderBrowserDialog { Description = options.Title, UseDescriptionForTitle = true },
        SelectPathDialogMode.Save => new SaveFileDialog { Title = options.Title, Filter = options.Filter },
        _ => new OpenFileDialog { Title = options.Title, Filter = options.Filter, Multiselect = options.Mode == SelectPathDialogMode.Files },
    };

    public SelectedPathDialogResult ShowSelectPathDialog(object rootViewModel, SelectPathDialogMode mode, string title = null, string filter = null, object context = null)
    {
        var result = new SelectedPathDialogResult(filter);
        Execute.OnUIThread(() =>
        {
            var owner = InferOwnerOf(null);
            switch (CreatePathDialog(new SelectPathDialogOptions { Mode = mode, Title = title, Filter = filter }))
            {
                case FileDialog fileDialog when fileDialog.ShowDialog(owner) == true:
                    result = new SelectedPathDialogResult(filter, fileDialog.FilterIndex, fileDialog.FileNames);
                    break;
                case FolderBrowserDialog folderDialog when folderDialog.ShowDialog(owner) == true:
                    result = new SelectedPathDialogResult(filter, -1, new[] { folderDialog.SelectedPath });
                    break;
            }
        });
        return result;
    }

    public MessageBoxResult ShowMessageBox(object rootViewModel, string message, string title = null, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Asterisk, MessageBoxResult defaultResult = MessageBoxResult.OK, object context = null)
    {
        var result = defaultResult;
        Execute.OnUIThread(() =>
        {
            var owner = InferOwnerOf(null);
            result = owner != null ? MessageBox.Show(owner, message, title ?? string.Empty, buttons, image, defaultResult) : MessageBox.Show(message, title ?? string.Empty, buttons, image, defaultResult);
        });
        return result;
    }

    public MessageBoxResult ShowMessageBox(object rootViewModel, string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, Action<IMessageBox> callback, object context = null)
    {
        var result = ShowMessageBox(rootViewModel, message, title, buttons, image, defaultResult, context);
        callback?.Invoke(new Armonia.UI.ViewModels.MessageBox.MessageBox { Result = result });
        return result;
    }

    public AdvancedMessageBoxResult ShowAdvancedMessageBox(object rootViewModel, string message, string title = null, AdvancedMessageBoxButton buttons = AdvancedMessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Asterisk, AdvancedMessageBoxResult defaultResult = AdvancedMessageBoxResult.OK, object context = null)
    {
        var result = ShowMessageBox(rootViewModel, message, title, buttons == AdvancedMessageBoxButton.YesNo ? MessageBoxButton.YesNo : MessageBoxButton.OK, image,
            defaultResult == AdvancedMessageBoxResult.Yes ? MessageBoxResult.Yes : defaultResult == AdvancedMessageBoxResult.No ? MessageBoxResult.No : MessageBoxResult.OK, context);
        return result switch
        {
            MessageBoxResult.Yes => AdvancedMessageBoxResult.Yes,
            MessageBoxResult.No => AdvancedMessageBoxResult.No,
            MessageBoxResult.OK => AdvancedMessageBoxResult.OK,
            _ => AdvancedMessageBoxResult.None,
        };
    }

    public void ShowExceptionBox(Exception ex, string title = null, string message = null) =>
        ShowMessageBox(null, message ?? ex.Message, title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
}

public class LocalizableScreen : Screen
{
}

public class LocalizableChild : PropertyChangedBase, IChild
{
    public object Parent { get; set; }
}
