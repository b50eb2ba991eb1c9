// Stand-in for the vendor SDK namespace PowersoftSDK.Windows.Dialogs, which can't be had: the system file and folder dialogs, only the members this project calls.
using System.Windows;

namespace PowersoftSDK.Windows.Dialogs;

public abstract class FileDialog
{
    protected FileDialog(Microsoft.Win32.FileDialog dialog) { Dialog = dialog; }
    protected Microsoft.Win32.FileDialog Dialog { get; }
    public string Title { get => Dialog.Title; set => Dialog.Title = value; }
    public string Filter { get => Dialog.Filter; set => Dialog.Filter = value ?? string.Empty; }
    public int FilterIndex { get => Dialog.FilterIndex; set => Dialog.FilterIndex = value; }
    public string FileName { get => Dialog.FileName; set => Dialog.FileName = value ?? string.Empty; }
    public string[] FileNames => Dialog.FileNames;
    public bool CheckFileExists { get => Dialog.CheckFileExists; set => Dialog.CheckFileExists = value; }
    public bool CheckPathExists { get => Dialog.CheckPathExists; set => Dialog.CheckPathExists = value; }
    public bool ValidateNames { get => Dialog.ValidateNames; set => Dialog.ValidateNames = value; }
    public bool? ShowDialog(Window owner = null) => owner != null ? Dialog.ShowDialog(owner) : Dialog.ShowDialog();
}

public class OpenFileDialog : FileDialog
{
    public OpenFileDialog() : base(new Microsoft.Win32.OpenFileDialog()) { }
    public bool Multiselect { get => ((Microsoft.Win32.OpenFileDialog)Dialog).Multiselect; set => ((Microsoft.Win32.OpenFileDialog)Dialog).Multiselect = value; }
}

public class SaveFileDialog : FileDialog
{
    public SaveFileDialog() : base(new Microsoft.Win32.SaveFileDialog()) { }
}

public class FolderBrowserDialog
{
    public string Description { get; set; }
    public bool UseDescriptionForTitle { get; set; }
    public string SelectedPath { get; set; }

    public bool? ShowDialog(Window owner)
    {
        using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = Description ?? string.Empty, SelectedPath = SelectedPath ?? string.Empty })
        {
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;
            SelectedPath = dialog.SelectedPath;
            return true;
        }
    }
}
