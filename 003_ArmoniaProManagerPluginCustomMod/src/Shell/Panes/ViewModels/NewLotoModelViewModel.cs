/*
 * Drives the form that creates or edits a custom Loto model. The Loto settings (memory banks and their
 * ASPK slots, LEDs, buttons, display) are kept in LotoSettings for the view to bind; the form's own fields
 * gate saving. Save asks for confirmation; onSave then writes the LotoModelData as XML in the model folder
 * and copies beside it what the DSP initializer loads into the device: every slot's ASPK file (and the
 * snapshot of a PAM slot) under Pam/<ASPKLibraryRevision>, the display splash as <name>.ppm, and the model
 * image. IncrementRevision raises the library revision, so a changed preset list reaches the devices again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using ArmoniaProManager.Plugin.CustomModelBuilder.Localization;
using ArmoniaProManager.Plugin.CustomModelBuilder.RootShell;
using Caliburn.Micro;
using PowersoftSDK.ArmoniaProMan.Common;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Globalization;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using PowersoftSDK.Windows.Dialogs;
using Image = System.Drawing.Image;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels
{
    /// <summary>
    /// Two records of the slots must stay in step: the slots in LotoSettings' banks and
    /// m_slotFiles. addSlot and RemoveSlot change both, and SetModelDetails and Clear rebuild both.
    /// addFiles looks up every bank slot in m_slotFiles by indexer, so each slot in a bank needs an
    /// entry before onSave runs.
    /// </summary>
    public class NewLotoModelViewModel : NewModelBaseViewModel
    {
        #region Variables
        /// <summary>
        /// The device has six memory banks.
        /// </summary>
        private const int BANKS_COUNT = 6;
        private const string ASPK_EXTENSION = ".fw";
        /// <summary>
        /// This suffix also ends in ".fw", so addSlot tests it before stripping one extension. For
        /// Bass.pam.fw, Path.ChangeExtension alone would leave Bass.pam instead of Bass.
        /// </summary>
        private const string PAM_ASPK_EXTENSION = ".pam.fw";
        /// <summary>
        /// LotoSettings stores the splash name without an extension, and this suffix is added back
        /// both when the path is rebuilt for editing and when the copy is named.
        /// </summary>
        private const string SPLASH_EXTENSION = ".ppm";

        private string m_lotoBasedModel;
        private string m_configurationUniqueId;
        /// <summary>
        /// This holds the full path of the chosen splash file, while
        /// LotoSettings.FirmwareDisplaySplashScreen keeps only its bare name.
        /// </summary>
        private string m_firmwareDisplaySplashScreenPath;

        /// <summary>
        /// The ASPK file of each slot, as a path without its extension.
        /// </summary>
        private readonly Dictionary<LotoSlotBase, string> m_slotFiles = new Dictionary<LotoSlotBase, string>();
        #endregion Variables

        #region Properties
        /// <summary>
        /// SetModelDetails and Clear replace this object. When editing, it is the stored model
        /// itself, and onSave fills in the same instance and writes it.
        /// </summary>
        public LotoModelData LotoSettings { get; private set; }

        public string LotoBasedModel
        {
            get { return m_lotoBasedModel; }
            set
            {
                if (value == m_lotoBasedModel)
                    return;

                m_lotoBasedModel = value;
                NotifyOfPropertyChange(() => LotoBasedModel);
                evaluateCanSave();
            }
        }

        public string ConfigurationUniqueId
        {
            get { return m_configurationUniqueId; }
            set
            {
                if (value == m_configurationUniqueId)
                    return;

                m_configurationUniqueId = value;
                NotifyOfPropertyChange(() => ConfigurationUniqueId);
                evaluateCanSave();
            }
        }

        /// <summary>
        /// The value is read through LotoSettings, so a change of the revision, or of LotoSettings
        /// itself, needs its own NotifyOfPropertyChange. IncrementRevision and SetModelDetails
        /// raise it, and Clear keeps the same number.
        /// </summary>
        public uint CurrentPresetListRevision
        {
            get { return LotoSettings.ASPKLibraryRevision; }
        }

        public string FirmwareDisplaySplashScreenPath
        {
            get { return m_firmwareDisplaySplashScreenPath; }
            set
            {
                if (m_firmwareDisplaySplashScreenPath == value)
                    return;

                m_firmwareDisplaySplashScreenPath = value;
                NotifyOfPropertyChange(() => FirmwareDisplaySplashScreenPath);
                // The setter keeps only the bare name. For C:\img\logo.ppm it stores "logo", and a
                // null path stores null.
                LotoSettings.FirmwareDisplaySplashScreen = Path.GetFileNameWithoutExtension(m_firmwareDisplaySplashScreenPath);
            }
        }
        #endregion Properties

        public NewLotoModelViewModel(RootShellPaneViewModel root, IAudioPluginHost host)
            : base(Guid.Parse("184034B3-6DAC-4E0B-AB2E-0FD3FF9D987D"))
        {
            m_Host = host;
            m_Root = root;
            // A new model starts at revision 0 with six enabled, empty banks.
            LotoSettings = newLotoSettings(0);
        }

        /// <summary>
        /// Builds fresh settings with six enabled, empty banks and four zero gains, carrying over
        /// the given library revision.
        /// </summary>
        private static LotoModelData newLotoSettings(uint revision)
        {
            var settings = new LotoModelData
            {
                SelectedMemoryBanks = BANKS_COUNT,
                MemoryNavigationBankMode = true,
                EnergySaveModeMute = true,
                ASPKLibraryRevision = revision,
                // One gain per way (dB); the DSP initializer reads those of ways 0 and 2.
                Gains = { 0, 0, 0, 0 },
            };
            for (int i = 0; i < BANKS_COUNT; i++)
            {
                settings.LotoBanks.Add(new LotoBank { IsEnabled = true });
            }
            return settings;
        }

        #region Public methods
        /// <summary>
        /// The slot files keep their recorded source paths, so the next addFiles copies them from
        /// the old revision's files into a folder named after the new number.
        /// </summary>
        public void IncrementRevision()
        {
            LotoSettings.ASPKLibraryRevision++;
            NotifyOfPropertyChange(() => CurrentPresetListRevision);
        }

        /// <summary>
        /// Adds to the bank a slot with the chosen ASPK file; a snapshot file (.pam.fw) beside it makes it a PAM slot.
        /// </summary>
        public void AddSlot(LotoBank bank)
        {
            var dialog = new OpenFileDialog();
            // The *.fw pattern also matches .pam.fw files, and addSlot maps those back to the same
            // base name.
            dialog.Filter = "ASPK files (*.fw)|*.fw";
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            dialog.Multiselect = false;
            dialog.Title = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "ModelListImportSpeakerPresetPopupTitle");
            dialog.ValidateNames = true;
            // ShowDialog returns a nullable bool, and GetValueOrDefault treats null like a cancel.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                addSlot(bank, dialog.FileName);
            }
        }

        /// <summary>
        /// No bank is passed in, so the slot is removed from whichever bank holds it; a slot that
        /// is absent changes nothing.
        /// </summary>
        public void RemoveSlot(LotoSlotBase slot)
        {
            foreach (var bank in LotoSettings.LotoBanks)
            {
                bank.LotoSlots.Remove(slot);
            }
            m_slotFiles.Remove(slot);
            evaluateCanSave();
        }

        public void SelectDisplaySplashScreen()
        {
            var dialog = new OpenFileDialog();
            dialog.Filter = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "DisplayFirmwareImageFileFilter");
            dialog.CheckFileExists = true;
            dialog.CheckPathExists = true;
            dialog.Multiselect = false;
            dialog.Title = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "NewModelSelectModelImageFileTitle");
            dialog.ValidateNames = true;
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                FirmwareDisplaySplashScreenPath = dialog.FileName;
            }
        }

        public override void Save()
        {
            if (!checkFamilyProductBeforeSave())
                return;

            // Nothing is written here: onSave runs as the dialog's callback, with No as the
            // default button.
            IoC.Get<IWindowManagerEx>().ShowMessageBox(m_Root, "Do you really want to save your model?", "Save model", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, onSave);
        }

        public override void SetModelDetails(ModelData model)
        {
            base.SetModelDetails(model);
            var lotoModel = model as LotoModelData;
            // Any other model type ends here with an exception, after the base call but before
            // this view model's own state changes.
            if (lotoModel == null)
                throw new NullReferenceException();

            m_Editing = true;
            m_SelectedModel = lotoModel;

            // Editing works on a copy of the stored images and PAM files, since onSave deletes the stored model.
            m_editingTemporanyTempPath = Utils.GetTemporaryDirectory();
            string imageFolder = Path.Combine(m_editingTemporanyTempPath, "Images");
            string pamFolder = Path.Combine(m_editingTemporanyTempPath, "Pam");
            Utils.DirectoryCopy(SettingsManager.Istance.GetImagePath(false, lotoModel.UniqueId, lotoModel.DSPType), imageFolder, false);
            Utils.DirectoryCopy(SettingsManager.Istance.GetPamPath(false, lotoModel.UniqueId, lotoModel.DSPType), pamFolder, false);

            // Assigns the stored object itself, so edits change it in place until onSave stores it
            // again.
            LotoSettings = lotoModel;
            m_slotFiles.Clear();
            foreach (var slot in lotoModel.LotoBanks.SelectMany(b => b.LotoSlots))
            {
                // Each slot maps to the copied file without its extension, in the same layout
                // addFiles writes. With revision 3 and slot "Bass", the path is <temp>\Pam\3\Bass,
                // and addFiles appends ".fw".
                m_slotFiles[slot] = Path.Combine(pamFolder, lotoModel.ASPKLibraryRevision.ToString(), slot.FileName);
            }
            NotifyOfPropertyChange(() => LotoSettings);
            NotifyOfPropertyChange(() => CurrentPresetListRevision);

            // Resources wins over Image.Source whenever it is not blank.
            string imageName = String.IsNullOrWhiteSpace(model.Resources) ? model.Image.Source : model.Resources;
            if (!String.IsNullOrWhiteSpace(imageName))
            {
                setModelImage(Path.Combine(imageFolder, imageName));
            }
            if (!String.IsNullOrWhiteSpace(lotoModel.FirmwareDisplaySplashScreen))
            {
                // The setter also rewrites LotoSettings.FirmwareDisplaySplashScreen to the same
                // bare name.
                FirmwareDisplaySplashScreenPath = Path.Combine(imageFolder, "FWSplash", lotoModel.FirmwareDisplaySplashScreen + SPLASH_EXTENSION);
            }

            // The product name is locked while editing, and Clear keeps it too.
            ProductNameEnabled = false;
            ProductName = lotoModel.Name;
            Family = lotoModel.Family;
            SelectedDspType = lotoModel.DSPType;
            Description = lotoModel.Description;
            SelectedSerie = lotoModel.Category;
            PowersoftManufacturerCompatibility = lotoModel.PowersoftManufacturerCompatibility;
            LotoBasedModel = lotoModel.BasedOn;
            ConfigurationUniqueId = lotoModel.ConfigurationUniqueId;

            // The final check covers fields whose setters belong to the base class.
            evaluateCanSave();
        }

        public override void Clear()
        {
            base.Clear();
            // When editing, the name stays, matching the locked name field.
            if (!m_Editing)
                ProductName = String.Empty;

            Family = String.Empty;
            Description = String.Empty;
            ModelImageFilePath = null;
            ModelImage = String.Empty;
            LotoBasedModel = null;
            ConfigurationUniqueId = null;
            // The revision stays, so that an edited model keeps counting up.
            LotoSettings = newLotoSettings(LotoSettings.ASPKLibraryRevision);
            // The slot map is emptied together with the new empty banks, so the slot count gate
            // reads zero.
            m_slotFiles.Clear();
            FirmwareDisplaySplashScreenPath = null;
            NotifyOfPropertyChange(() => LotoSettings);
            evaluateCanSave();
        }
        #endregion Public methods

        /// <summary>
        /// Saving requires every text field to be filled and at least one slot to exist. The slot
        /// count comes from m_slotFiles, and the splash is optional.
        /// </summary>
        protected override void evaluateCanSave()
        {
            CanSave = !String.IsNullOrWhiteSpace(ProductName)
                && !String.IsNullOrWhiteSpace(Family)
                && !String.IsNullOrWhiteSpace(ModelImageFilePath)
                && !String.IsNullOrWhiteSpace(SelectedSerie)
                && !String.IsNullOrWhiteSpace(Description)
                && !String.IsNullOrWhiteSpace(LotoBasedModel)
                && !String.IsNullOrWhiteSpace(ConfigurationUniqueId)
                && m_slotFiles.Count > 0;
        }

        /// <summary>
        /// Choosing C:\a\Bass.pam.fw or C:\a\Bass.fw both give the source C:\a\Bass. The slot is
        /// added only if C:\a\Bass.fw exists, and it becomes a PAM slot when C:\a\Bass.pam.fw
        /// exists too. Either way its FileName is "Bass".
        /// </summary>
        private void addSlot(LotoBank bank, string fileName)
        {
            string source = fileName.EndsWith(PAM_ASPK_EXTENSION, StringComparison.OrdinalIgnoreCase)
                ? fileName.Substring(0, fileName.Length - PAM_ASPK_EXTENSION.Length)
                : Path.ChangeExtension(fileName, null);
            // If the plain .fw file is missing, for example when only a snapshot exists, the
            // choice is dropped without a message.
            if (!File.Exists(source + ASPK_EXTENSION))
                return;

            LotoSlotBase slot = File.Exists(source + PAM_ASPK_EXTENSION) ? new PamLotoSlot() : new LotoSlotBase();
            slot.FileName = Path.GetFileName(source);
            bank.LotoSlots.Add(slot);
            m_slotFiles[slot] = source;
            evaluateCanSave();
        }

        private void onSave(object dialog)
        {
            // Any answer other than Yes leaves everything unchanged.
            if (((Armonia.UI.ViewModels.MessageBox.MessageBox)dialog).GetResult() != MessageBoxResult.Yes)
                return;

            LotoModelData model = LotoSettings;
            // An edited model keeps its id, so its XML and file folders are recreated at the same
            // place.
            model.UniqueId = m_Editing ? m_SelectedModel.UniqueId : generateModelUniqueId();
            model.Category = SelectedSerie;
            model.DSPType = SelectedDspType;
            model.Family = Family;
            model.Name = ProductName;
            model.Description = Description;
            model.PowersoftManufacturerCompatibility = PowersoftManufacturerCompatibility;
            model.BasedOn = LotoBasedModel;
            model.ConfigurationUniqueId = ConfigurationUniqueId;
            model.Image = new ModelImage();
            // Disposing the image releases the file, which Image.FromFile holds open, before
            // addFiles copies it.
            using (var image = Image.FromFile(m_ModelImageFilePath))
            {
                model.Image.Width = image.Width.ToString();
                model.Image.Height = image.Height.ToString();
            }
            model.Image.Source = m_ModelImageFile;
            model.Image.IsRackable = true.ToString();
            model.IsCustom = true;
            model.LastModified = DateTime.Now;
            if (m_Editing)
            {
                model.IsModified = true;
                model.RemoteCloudFile = m_SelectedModel.RemoteCloudFile;
                // The stored model is deleted before the new files are written, which is why
                // SetModelDetails works from temporary copies.
                ModelList.DeleteModel(m_SelectedModel, true);
            }

            string dir = SettingsManager.Istance.CreateModelPath(SelectedDspType, model.UniqueId);
            // The model is stored as <UniqueId>.xml in the folder that CreateModelPath returns for
            // this DSP type and id.
            ModelDataProvider.StoreModelData(model, Path.Combine(dir, model.UniqueId + ".xml"));

            // The files are copied after the XML, and the cloud sync runs only after both.
            addFiles(model);

            ((RootShellPaneViewModel)m_Root).MoveBack();
            IoC.Get<ICloudDataManager>().Sync();
        }

        /// <summary>
        /// Copies the model image, the ASPK files of every slot into the folder of the library revision, and the splash.
        /// </summary>
        private void addFiles(LotoModelData model)
        {
            // The image is copied without overwrite, unlike the slot and splash files.
            if (File.Exists(m_ModelImageFilePath))
                File.Copy(m_ModelImageFilePath, Path.Combine(SettingsManager.Istance.GetImagePath(false, model.UniqueId, SelectedDspType), m_ModelImageFile));

            string revisionFolder = Path.Combine(SettingsManager.Istance.GetPamPath(false, model.UniqueId, SelectedDspType), model.ASPKLibraryRevision.ToString());
            // CreateDirectory does nothing if the folder already exists, as it can for an edited
            // model whose revision was not raised.
            Directory.CreateDirectory(revisionFolder);
            foreach (var slot in model.LotoBanks.SelectMany(b => b.LotoSlots))
            {
                // The indexer throws KeyNotFoundException for a slot that has no recorded source.
                string source = m_slotFiles[slot];
                File.Copy(source + ASPK_EXTENSION, Path.Combine(revisionFolder, slot.FileName + ASPK_EXTENSION), true);
                // The snapshot file is copied for PAM slots only, since addSlot checked that it
                // exists only for them.
                if (slot is PamLotoSlot)
                    File.Copy(source + PAM_ASPK_EXTENSION, Path.Combine(revisionFolder, slot.FileName + PAM_ASPK_EXTENSION), true);
            }

            // With no splash chosen, the path is null and File.Exists returns false, so the copy
            // is skipped. The file is copied unchanged, only renamed with the .ppm suffix.
            if (File.Exists(m_firmwareDisplaySplashScreenPath))
                File.Copy(m_firmwareDisplaySplashScreenPath, Path.Combine(SettingsManager.Istance.GetFirmwareDisplaySplashScreenPath(model.UniqueId, SelectedDspType), model.FirmwareDisplaySplashScreen + SPLASH_EXTENSION), true);
        }
    }
}
