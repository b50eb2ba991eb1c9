// Stand-in for the vendor SDK namespace PowersoftSDK.MVVM.SelectPathDialog, which can't be had: only the members this project calls.
using PowersoftSDK.UI;

namespace PowersoftSDK.MVVM.SelectPathDialog;

public class SelectPathDialogOptions
{
    public SelectPathDialogMode Mode { get; set; }
    public string Title { get; set; }
    public string Filter { get; set; }
}

public delegate SelectedPathDialogResult ShowSelectPathDialog(SelectPathDialogOptions options);
