/*
 * The home pane of the model builder. It lists the custom models and the speaker presets of the custom
 * speaker library, deletes or exports the selected model, and starts a new one on the next pane.
 * DeleteModel is also what the save paths call to drop the stored copy of a model they rewrite.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using ArmoniaProManager.Plugin.CustomModelBuilder.Localization;
using ArmoniaProManager.Plugin.CustomModelBuilder.Model;
using ArmoniaProManager.Plugin.CustomModelBuilder.RootShell;
using Caliburn.Micro;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Globalization;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.UI.ViewModels.WizardShell;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using PowersoftSDK.Windows.Dialogs;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels
{
    public class ModelList : WizardShellPane
    {
        #region Variables
        private ModelData m_selectedModel;
        private SpeakerPresetWrapper m_selectedSpeakerPreset;
        #endregion Variables

        #region Properties
        public BindableCollection<ModelData> Models { get; private set; }

        public ModelData SelectedModel
        {
            get
            {
                return m_selectedModel;
            }
            set
            {
                if (m_selectedModel == value)
                    return;

                m_selectedModel = value;
                NotifyOfPropertyChange(() => SelectedModel);
                NotifyOfPropertyChange(() => CanDelete);
                NotifyOfPropertyChange(() => CanEdit);
                NotifyOfPropertyChange(() => CanExport);
            }
        }

        public BindableCollection<SpeakerPresetWrapper> SpeakerPresets { get; private set; }

        public SpeakerPresetWrapper SelectedSpeakerPreset
        {
            get
            {
                return m_selectedSpeakerPreset;
            }
            set
            {
                if (m_selectedSpeakerPreset == value)
                    return;

                m_selectedSpeakerPreset = value;
                NotifyOfPropertyChange(() => SelectedSpeakerPreset);
                NotifyOfPropertyChange(() => CanDeleteSpeakerPresets);
            }
        }

        public bool CanDelete
        {
            get { return SelectedModel != null; }
        }

        public bool CanEdit
        {
            get { return SelectedModel != null; }
        }

        public bool CanExport
        {
            get { return SelectedModel != null; }
        }

        public bool CanDeleteSpeakerPresets
        {
            get { return SelectedSpeakerPreset != null; }
        }
        #endregion Properties

        public ModelList(RootShellPaneViewModel root, IAudioPluginHost host)
            : base(new Guid("{62106693-C612-4320-9728-F4E067395B19}"))
        {
            if (host == null)
            {
                throw new InvalidOperationException(LocalizationManager.GetResource<string>(Helper.LocalizationSource, "Error_InvalidApplicationHost"));
            }

            m_Root = root;

            Models = new BindableCollection<ModelData>();
            SpeakerPresets = new BindableCollection<SpeakerPresetWrapper>();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            RefreshButton();
        }

        /// <summary>
        /// Reloads the custom models, by name, and the files of the custom speaker library.
        /// </summary>
        public void RefreshButton()
        {
            SelectedModel = null;
            Models.Clear();
            Models.AddRange(SettingsManager.Istance.GetCustomModels(false).OrderBy(m => m.Name, StringComparer.Ordinal));

            SelectedSpeakerPreset = null;
            SpeakerPresets.Clear();
            SpeakerPresets.AddRange(Directory.GetFiles(SettingsManager.Istance.CustomSpeakerLibraryPath).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new SpeakerPresetWrapper(f) { Model = Path.GetFileNameWithoutExtension(f) }));
        }

        /// <summary>
        /// Deletes the selected model after a confirmation; a model published on the cloud must be unpublished first.
        /// </summary>
        public void Delete()
        {
            if (SelectedModel == null)
                return;

            IWindowManagerEx windowManager = IoC.Get<IWindowManagerEx>();
            if (!String.IsNullOrEmpty(SelectedModel.RemoteCloudFile))
            {
                windowManager.ShowMessageBox(m_Root, LocalizationManager.GetResource<string>(Helper.LocalizationSource, "ModelListUnpublishPluginBeforeDeleteButtonLabelDescription"),
                    LocalizationManager.GetResource<string>(Helper.LocalizationSource, "ModelListDeleteSelectedButtonLabel"), MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }

            windowManager.ShowMessageBox(m_Root, "Do you really want to delete the selected model?", "Delete model", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, onDelete);
        }

        private void onDelete(object dialog)
        {
            if (((Armonia.UI.ViewModels.MessageBox.MessageBox)dialog).GetResult() != MessageBoxResult.Yes)
                return;

            DeleteModel(SelectedModel, true);
            RefreshButton();
            IoC.Get<ICloudDataManager>().Sync();
        }

        public void NewModel()
        {
            ((RootShellPaneViewModel)m_Root).MoveNext();
        }

        /// <summary>
        /// Opens the selected model in the new model pane, on the form of its DSP type.
        /// </summary>
        public void Edit()
        {
            if (SelectedModel == null)
                return;

            var root = (RootShellPaneViewModel)m_Root;
            ModelData model = SelectedModel;
            root.MoveNext();
            ((NewModel)root.Panels[1]).SetModelDetails(model);
        }

        public void MoveBack()
        {
            ((RootShellPaneViewModel)m_Root).MoveBack();
        }

        /// <summary>
        /// Packs the selected model (its XML, images and PAM files) into a zip file.
        /// </summary>
        public void Export()
        {
            if (SelectedModel == null)
                return;

            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "ModelListSelectExportFileFilter");
            dialog.Title = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "ModelListSelectExportFileTitle");
            dialog.FileName = SelectedModel.UniqueId;
            dialog.OverwritePrompt = true;
            if (!dialog.ShowDialog().GetValueOrDefault())
                return;

            try
            {
                ExportModel(SelectedModel, dialog.FileName);
            }
            catch (Exception ex)
            {
                ex.LogAsError();
                IoC.Get<IWindowManagerEx>().ShowMessageBox(m_Root, String.Format(LocalizationManager.GetResource<string>(Helper.LocalizationSource, "ModelListModelExportError__Format"), SelectedModel.Name, ex.Message),
                    LocalizationManager.GetResource<string>(Helper.LocalizationSource, "ModelListModelExportErrorTitle"), MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }

        /// <summary>
        /// Copies a speaker preset file into the custom speaker library.
        /// </summary>
        public void NewSpeakerPreset()
        {
            var dialog = new OpenFileDialog();
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            dialog.Multiselect = false;
            dialog.Title = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "ModelListImportSpeakerPresetPopupTitle");
            dialog.ValidateNames = true;
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                File.Copy(dialog.FileName, Path.Combine(SettingsManager.Istance.CustomSpeakerLibraryPath, Path.GetFileName(dialog.FileName)), true);
                RefreshButton();
            }
        }

        public void DeleteSpeakerPresets()
        {
            if (SelectedSpeakerPreset == null)
                return;

            IoC.Get<IWindowManagerEx>().ShowMessageBox(m_Root, "Do you really want to delete the selected speaker preset?", "Delete speaker preset", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, onDeleteSpeakerPreset);
        }

        private void onDeleteSpeakerPreset(object dialog)
        {
            if (((Armonia.UI.ViewModels.MessageBox.MessageBox)dialog).GetResult() != MessageBoxResult.Yes)
                return;

            File.Delete(SelectedSpeakerPreset.FilePath);
            RefreshButton();
        }

        /// <summary>
        /// Hands the custom speaker library, with the models, to the cloud.
        /// </summary>
        public void PublishSpeakerPreset()
        {
            IoC.Get<ICloudDataManager>().Sync();
        }

        /// <summary>
        /// Writes the model's XML and its own folder (images, PAM files, splash) into a new zip file, in place of any file of that name.
        /// </summary>
        public static void ExportModel(ModelData model, string fileName)
        {
            string modelFile = Path.Combine(SettingsManager.Istance.CreateModelPath(model.DSPType, model.UniqueId), model.UniqueId + ".xml");
            string modelFolder = Path.GetDirectoryName(SettingsManager.Istance.GetImagePath(false, model.UniqueId, model.DSPType));

            if (File.Exists(fileName))
                File.Delete(fileName);
            using (ZipArchive zip = ZipFile.Open(fileName, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(modelFile, Path.GetFileName(modelFile));
                foreach (string file in Directory.GetFiles(modelFolder, "*", SearchOption.AllDirectories))
                    zip.CreateEntryFromFile(file, model.UniqueId + "/" + file.Substring(modelFolder.Length + 1).Replace('\\', '/'));
            }
        }

        /// <summary>
        /// Removes the stored model: its XML and its images. With deleteResources the model's whole folder goes, PAM files
        /// and splash included; without it the PAM folder stays for the caller, which empties and refills it.
        /// </summary>
        public static void DeleteModel(ModelData model, bool deleteResources)
        {
            File.Delete(Path.Combine(SettingsManager.Istance.CreateModelPath(model.DSPType, model.UniqueId), model.UniqueId + ".xml"));
            string imageFolder = SettingsManager.Istance.GetImagePath(false, model.UniqueId, model.DSPType);
            Directory.Delete(deleteResources ? Path.GetDirectoryName(imageFolder) : imageFolder, true);
        }
    }
}
