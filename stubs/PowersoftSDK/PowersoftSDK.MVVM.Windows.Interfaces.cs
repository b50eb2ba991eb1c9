// Stand-in for the vendor SDK namespace PowersoftSDK.MVVM.Windows.Interfaces, which can't be had: the window and dialog service, only the members this project calls.
using System;
using System.Windows;
using Caliburn.Micro;
using PowersoftSDK.MVVM.Windows.MessageBoxes;
using PowersoftSDK.UI;

namespace PowersoftSDK.MVVM.Windows.Interfaces;

public interface IWindowManagerEx : IWindowManager
{
    MessageBoxResult ShowMessageBox(object rootViewModel, string message, string title = null, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Asterisk, MessageBoxResult defaultResult = MessageBoxResult.OK, object context = null);
    MessageBoxResult ShowMessageBox(object rootViewModel, string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult, Action<IMessageBox> callback, object context = null);
    AdvancedMessageBoxResult ShowAdvancedMessageBox(object rootViewModel, string message, string title = null, AdvancedMessageBoxButton buttons = AdvancedMessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.Asterisk, AdvancedMessageBoxResult defaultResult = AdvancedMessageBoxResult.OK, object context = null);
    SelectedPathDialogResult ShowSelectPathDialog(object rootViewModel, SelectPathDialogMode mode, string title = null, string filter = null, object context = null);
    void ShowExceptionBox(Exception ex, string title = null, string message = null);
}

public interface IProManWindowManager
{
    void ShowPowersoftLoginBox();
    void ShowDesynchWindow(object rootViewModel, object item, string title = null);
}
