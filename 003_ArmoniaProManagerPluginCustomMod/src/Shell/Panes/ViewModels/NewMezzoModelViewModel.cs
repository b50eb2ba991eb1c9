/*
 * Builds and saves a custom model that is based on one of a fixed list of Mezzo base models. Save
 * runs the shared family and name checks and then shows a Yes/No message box. On Yes, the onSave
 * callback fills a MezzoModelData from the inherited fields, stores it as XML under a folder built
 * from the DSP type and unique id, copies the chosen image next to it, goes back a pane and starts
 * a cloud sync. For editing, SetModelDetails copies the existing image folder into a temporary
 * directory and loads the stored fields. The later save keeps the old id and deletes the old entry
 * before writing. evaluateCanSave allows saving only when five text fields are filled.
 */
using System.Windows;
using ArmoniaProManager.Plugin.CustomModelBuilder.RootShell;
using Caliburn.Micro;
using System.IO;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using PowersoftSDK.MVVM.Windows.Interfaces;
using Image = System.Drawing.Image;
using PowersoftSDK.ArmoniaProMan.Common;
using System;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels
{
    public class NewMezzoModelViewModel : NewModelBaseViewModel
    {
        #region Variables

        private bool m_isValidPresetManagerID;
        /// <summary>
        /// Preview bitmap of the chosen image; the setter disposes the previous one, so this view
        /// model owns whatever it holds.
        /// </summary>
        private Image m_SelectedImage;
        private string m_mezzoBasedModel;
        /// <summary>
        /// Base model names offered for selection; the array is static and shared by every
        /// instance, and MezzoModels returns it as is.
        /// </summary>
        private static readonly string[] m_mezzoModels =
            new[] { "DMZO604", "DMZO604_ND", "DMZO604_P", "DMZO602", "DMZO602_ND", "DMZO602_P", "DMZO324", "DMZO324_ND", "DMZO324_P", "DMZO322", "DMZO322_ND", "DMZO322_P" };

        #endregion 

        #region Properties   

        public Image SelectedImage
        {
            get { return m_SelectedImage; }
            set
            {
                // Returning on the same reference matters, since otherwise the image about to be
                // kept would be disposed.
                if (m_SelectedImage == value)
                    return;

                // Image.FromFile keeps its source file open until the image is disposed, so
                // releasing the old preview also frees its file.
                m_SelectedImage?.Dispose();
                m_SelectedImage = value;
                NotifyOfPropertyChange(() => SelectedImage);
            }
        }

        public string[] MezzoModels
        {
            get
            {
                return m_mezzoModels;
            }
        }

        public string MezzoBasedModel
        {
            get
            {
                return m_mezzoBasedModel;
            }
            set
            {
                if (value == m_mezzoBasedModel)
                    return;

                m_mezzoBasedModel = value;
                NotifyOfPropertyChange(() => MezzoBasedModel);
                // The base model is one of the five fields evaluateCanSave requires, so each
                // change re-checks whether saving is allowed.
                evaluateCanSave();
            }
        }
        #endregion 

        /// <summary>
        /// Family is seeded with the text of the inherited Guid member, so it is never empty at
        /// start and the base ProductName setter does not copy the product name into it.
        /// </summary>
        public NewMezzoModelViewModel(RootShellPaneViewModel root, IAudioPluginHost host)
            : base(Guid.Parse("A8F964A2-5C0E-49BB-8773-A185FDA7338F"))
        {
            m_Host = host;
            m_Root = root;

            Family = Guid.ToString();
        }

        /// <summary>
        /// Nothing is stored here: the message box gets onSave as its callback, and that callback
        /// reads the dialog result itself.
        /// </summary>
        public override void Save()
        {
            if (!this.checkFamilyProductBeforeSave())
                return;

            if (IoC.Get<IWindowManagerEx>().ShowMessageBox(m_Root, "Do you really want to save your model?", "Save model", MessageBoxButton.YesNo,
                  MessageBoxImage.Question, MessageBoxResult.No, onSave) == MessageBoxResult.No)
            {
                return;
            }
        }

        /// <summary>
        /// Runs when the confirmation box closes; the dialog is cast to the message box type to
        /// read its result, and No stops the save.
        /// </summary>
        private void onSave(object dialog)
        {
            if (((Armonia.UI.ViewModels.MessageBox.MessageBox)dialog).GetResult() == MessageBoxResult.No)
                return;

            var model = new MezzoModelData();

            // A new id is derived from the product name, but when editing the old id is kept, so
            // the saved model takes the place of the one being edited.
            string uniqueId = generateModelUniqueId();
            if (m_Editing)
                uniqueId = m_SelectedModel.UniqueId;

            model.UniqueId = uniqueId;
            model.Category = SelectedSerie;
            model.DSPType = SelectedDspType;
            model.Family = Family;
            model.Name = ProductName;
            model.Description = Description;
            model.PowersoftManufacturerCompatibility = PowersoftManufacturerCompatibility;
            model.BasedOn = MezzoBasedModel;
            // Width and height are stored as strings with fixed values of 150 and 20; Source holds
            // only the file name, and the file itself is copied by addImages.
            model.Image = new ModelImage();
            model.Image.Width = "150";
            model.Image.Height = "20";
            model.Image.Source = m_ModelImageFile;
            model.Image.IsRackable = true.ToString();
            model.IsCustom = true;
            model.LastModified = DateTime.Now;
            model.CustomFirmwareFeed = true;
            if (m_Editing)
            {
                model.IsModified = true;
                model.RemoteCloudFile = m_SelectedModel.RemoteCloudFile;
            }

            // The old entry is removed before the new data is written under the same id.
            if (m_Editing && m_SelectedModel != null)
                ModelList.DeleteModel(m_SelectedModel, true);

            string dir = SettingsManager.Istance.CreateModelPath(SelectedDspType, model.UniqueId);
            ModelDataProvider.StoreModelData(model, Path.Combine(dir, model.UniqueId + ".xml"));

            // The image is copied only after the XML has been stored in the model folder.
            addImages(model);

            ((RootShellPaneViewModel)m_Root).MoveBack();
            IoC.Get<ICloudDataManager>().Sync();
        }

        /// <summary>
        /// Copies the selected image into the model's image folder under its bare file name, and
        /// only when the full path points at an existing file; File.Copy without overwrite throws
        /// if that name already exists there.
        /// </summary>
        private void addImages(MezzoModelData model)
        {

            if (File.Exists(m_ModelImageFilePath))
                File.Copy(m_ModelImageFilePath, Path.Combine(SettingsManager.Istance.GetImagePath(false, model.UniqueId, SelectedDspType), m_ModelImageFile));

  
        }

        /// <summary>
        /// The base call re-evaluates CanSave, then the preview is rebuilt; an empty path clears
        /// it, and the SelectedImage setter disposes the old bitmap.
        /// </summary>
        public override void OnModelImagePathChanged()
        {
            base.OnModelImagePathChanged();

            if (string.IsNullOrWhiteSpace(ModelImageFilePath))
                SelectedImage = null;
            else
            {
                SelectedImage = Image.FromFile(ModelImageFilePath);
            }

        }

        public override void SetModelDetails(ModelData model)
        {
            base.SetModelDetails(model);

            // Only Mezzo data is accepted; any other model type throws.
            MezzoModelData mezzoModel = model as MezzoModelData;
            if (mezzoModel == null)
                throw new NullReferenceException();

            m_Editing = true;
            // The stored image folder is copied into a fresh temporary directory, and the preview
            // loads its image from that copy rather than from the model folder.
            m_editingTemporanyTempPath = Utils.GetTemporaryDirectory();
            m_SelectedModel = mezzoModel;
            Utils.DirectoryCopy(SettingsManager.Istance.GetImagePath(false, mezzoModel.UniqueId, mezzoModel.DSPType), m_editingTemporanyTempPath, false);

            // The image name comes from Image.Source, but a non-empty Resources value takes its
            // place.
            string modelImageFileName = model.Image.Source;
            if (!string.IsNullOrWhiteSpace(model.Resources))
                modelImageFileName = mezzoModel.Resources;
            if (!string.IsNullOrWhiteSpace(modelImageFileName))
                this.setModelImage(Path.Combine(m_editingTemporanyTempPath, modelImageFileName));


            ProductNameEnabled = false;
            ProductName = mezzoModel.Name;

            // Family is set from the stored model after ProductName, so the seeded value is
            // replaced with the stored one.
            Family = mezzoModel.Family;
            SelectedDspType = mezzoModel.DSPType;
            Description = mezzoModel.Description;
            SelectedSerie = mezzoModel.Category;
            PowersoftManufacturerCompatibility = mezzoModel.PowersoftManufacturerCompatibility;
            MezzoBasedModel = mezzoModel.BasedOn;


            evaluateCanSave();
        }

        /// <summary>
        /// All five fields must contain non-whitespace text; Family and the DSP type are not part
        /// of the check.
        /// </summary>
        protected override void evaluateCanSave()
        {
            var canSave = !string.IsNullOrWhiteSpace(ProductName)
                && !string.IsNullOrWhiteSpace(ModelImageFilePath)
                && !string.IsNullOrWhiteSpace(SelectedSerie)
                && !string.IsNullOrWhiteSpace(MezzoBasedModel)
                && !string.IsNullOrWhiteSpace(Description);
            CanSave = canSave;
        }

        public override void Clear()
        {
            base.Clear();
            // While editing, the product name is kept because the user cannot change it.
            if (!m_Editing)
                ProductName = string.Empty;

            Description = string.Empty;
            // Clearing the path runs OnModelImagePathChanged, which sets SelectedImage to null and
            // so disposes the preview.
            ModelImageFilePath = null;
            ModelImage = string.Empty;
        }

    }
}
