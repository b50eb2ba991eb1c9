// Stand-in for the vendor SDK namespace Armonia.UI.ViewModels.MessageBox (the message box dialog), which can't be had: only the members this project calls.
using System.Windows;
using PowersoftSDK.MVVM.Windows.MessageBoxes;

namespace Armonia.UI.ViewModels.MessageBox;

public class MessageBox : IMessageBox
{
    public MessageBoxResult Result { get; set; }

    public MessageBoxResult GetResult() => Result;
}
