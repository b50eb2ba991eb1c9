// Stand-in for the vendor SDK namespace PowersoftSDK.UI, which can't be had: dialog contracts and factories, only the members this project calls.
using System;
using System.Collections.Generic;
using System.Windows;
using Armonia.UI;
using Armonia.UI.AcceptLicenseBox;
using Armonia.UI.AccessManagerLogin;
using Armonia.UI.AutoUpdateBox;
using Armonia.UI.OfflineObjFinder;
using Armonia.UI.TemplateBox;
using Armonia.UI.VersionsBox;
using PowersoftSDK.AutoUpdate.Interfaces;
using PowersoftSDK.MVVM.Windows.MessageBoxes;

namespace PowersoftSDK.UI;

public interface IHaveImageResource { Uri ImageUri { get; } }

public interface IAdvancedWindow { }

public interface IPromptBox
{
    bool IsPassword { get; set; }
    string WarningMessage { get; set; }
    Predicate<string> Validator { get; set; }
    bool IsMultiLine { get; set; }
    string Result { get; }
}

public enum SelectPathDialogMode { File, Files, Save, Directory }

public interface ISelectPathDialog
{
    SelectPathDialogMode Mode { get; }
    string DisplayName { get; }
    string Filter { get; }
    int FilterIndex { get; set; }
    string SelectedPath { get; }
    bool? Result { get; }
    string[] SelectedPaths { get; }
    void SetResult(string[] paths);
}

public enum LicenseBoxReturn { None, Close }
public enum AcceptLicenseBoxReturn { None, Refuse }
public enum AutoUpdateMessageBoxResult { None }
public enum TemplateRecentBoxReturn { None }
public enum TemplateRecentBoxTab { FromLocal, BuiltIn }
public enum OfflineObjFinderMode { None }

public static class CardedMessageBox
{
    public class CardedMessageBoxResult { }
    public class CardedMessageBoxCard { }
}

public delegate IPromptBox CreatePromptBox(string message, MessageBoxButton buttons);
public delegate IMessageBox CreateMessageBox(string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult);
public delegate IAdvancedMessageBox CreateAdvancedMessageBox(string message, string title, AdvancedMessageBoxButton buttons, MessageBoxImage image, AdvancedMessageBoxResult defaultResult);
public delegate ISelectPathDialog CreateSelectPathDialog(SelectPathDialogMode mode, string title, string filter);
public delegate object CreateExceptionBox(Exception exception, string title, string message);
public delegate IPowersoftLoginBox CreatePowersoftLoginBox();
public delegate IAutoUpdateMessageBox CreateAutoUpdateMessageBox(IEnumerable<IVersionDetails> versions);
public delegate IDesyncWindow CreateDesyncCloudWindow(object item, string title);
public delegate IAcceptLicenseBox CreateAcceptNewLicenseBox();
public delegate Armonia.UI.AccessManDepre.IAccessManagerDeprecatedBox CreateAccessManagerDeprecatedBox();
public delegate IAccessManagerLoginBox CreateAccessManagerLoginBox();
public delegate IOfflineObjectFinder CreateOfflineObjectFinder();
public delegate IProjectVersionsBox CreateProjectVersionsBox();
public delegate Armonia.UI.SavingProjBox.ISavingProjectBox CreateSavingProjectBox();
public delegate IShareProjectBox CreateShareProjectBox();
public delegate ITemplateRecentBox CreateTemplateRecentBox();
