/*
 * Drives the form that creates or edits a custom TTM amplifier model. Property setters record the
 * user's choices, and the setters for fields that gate saving also re-run evaluateCanSave. Picking
 * a model image also picks the resize preset whose aspect ratio is closest. Save asks for
 * confirmation; onSave then builds a TTMModelData, writes it as XML in the model folder, copies
 * the model image and splash screen beside it, navigates back and starts a cloud sync. To edit an
 * existing model, SetModelDetails must run first: it sets m_Editing, keeps the selected model and
 * points the image paths at a temporary copy of its image folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using Microsoft.Win32;
using PowersoftSDK.ArmoniaProMan.Common;
using PowersoftSDK.ArmoniaProMan.Common.Enum;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Controls.Converters;
using PowersoftSDK.Globalization;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using ArmoniaProManager.Plugin.CustomModelBuilder.Localization;
using ArmoniaProManager.Plugin.CustomModelBuilder.RootShell;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels
{
    public class NewTTMModelViewModel : NewModelBaseViewModel
    {
        #region Members
        /// <summary>
        /// Fixed list of base models, exposed through TTMModels, that a new model can be built on.
        /// </summary>
        private static readonly string[] m_ttmModels = {"DTTM8K4-TTM12K4" ,  "DTTM8K4-TTM12K4_ND" ,"DTTM12K4-TTM12K4" , "DTTM12K4-TTM12K4_ND"};
        /// <summary>
        /// Aspect ratio for every RackAmpliImageSize value, filled once in the constructor and
        /// searched by OnModelImagePathChanged.
        /// </summary>
        private readonly Dictionary<RackAmpliImageSize, double> m_resizeEnumAndRatioMap;
        private bool m_allowUserPreset;
        private string m_firmwareDisplaySplashScreen;
        private string m_firmwareDisplaySplashScreenPath;
        private bool m_loadSpeakerPresetLibrary;
        private TTMAvailableColorsPaletteEnum m_selectedColorPalette;
        private Image m_SelectedImage;
        private RackAmpliImageSize m_selectedResizeTo;
        private string m_ttmBasedModel;
        /// <summary>
        /// Set by OnFamilyChanged; while false, evaluateCanSave keeps saving disabled.
        /// </summary>
        private bool m_isValidPresetManagerID;
        #endregion

        #region Constructors
        public NewTTMModelViewModel(RootShellPaneViewModel root, IAudioPluginHost host) : base(Guid.Parse("40d5de59-f2aa-44c0-a451-6147abd7604f"))
        {
            m_Host = host;
            m_Root = root;
            m_resizeEnumAndRatioMap = new Dictionary<RackAmpliImageSize, double>();
            // Every enum value gets an entry, so the nearest-ratio search always considers all
            // sizes; a value whose converter result is not a double is entered with ratio 1.0
            // instead of being skipped.
            foreach (RackAmpliImageSize val in Enum.GetValues(typeof (RackAmpliImageSize)))
            {
                double? ratio = EnumToWidthHeightAttributeConverter.GetRatio.Convert(val, null, null,null) as double?;
                if (ratio.HasValue)
                {
                    m_resizeEnumAndRatioMap.Add(val, ratio.Value);
                    continue;
                }
                m_resizeEnumAndRatioMap.Add(val, 1.0);
            }
        }
        #endregion

        #region Properties
        public string[] TTMModels
        {
            get { return m_ttmModels; }
        }

        public string TTMBasedModel
        {
            get { return m_ttmBasedModel; }
            set
            {
                if (value != m_ttmBasedModel)
                {
                    m_ttmBasedModel = value;
                    NotifyOfPropertyChange(() => TTMBasedModel);
                    // The base model and the preset-ID validity are part of the save gate, so
                    // their setters refresh CanSave; the palette, resize, image and splash setters
                    // only notify.
                    evaluateCanSave();
                }
            }
        }

        public bool IsValidPresetManagerID
        {
            get { return m_isValidPresetManagerID; }
            set
            {
                if (value != m_isValidPresetManagerID)
                {
                    m_isValidPresetManagerID = value;
                    NotifyOfPropertyChange(() => IsValidPresetManagerID);
                    evaluateCanSave();
                }

            }
        }

        public TTMAvailableColorsPaletteEnum SelectedColorPalette
        {
            get { return m_selectedColorPalette; }
            set
            {
                if (m_selectedColorPalette == value) return;
                m_selectedColorPalette = value;
                NotifyOfPropertyChange(() => SelectedColorPalette);
            }
        }


        public bool LoadSpeakerPresetLibrary
        {
            get { return m_loadSpeakerPresetLibrary; }
            set
            {
                if (value != m_loadSpeakerPresetLibrary)
                {
                    m_loadSpeakerPresetLibrary = value;
                    NotifyOfPropertyChange(() => LoadSpeakerPresetLibrary);
                }
            }
        }
        

        public bool AllowUserPreset
        {
            get { return m_allowUserPreset; }
            set
            {
                if (value != m_allowUserPreset)
                {
                    m_allowUserPreset = value;
                    NotifyOfPropertyChange(() => AllowUserPreset);
                }
            }
        }

        public RackAmpliImageSize SelectedResizeTo
        {
            get { return m_selectedResizeTo; }
            set
            {
                if (m_selectedResizeTo == value) return;
                m_selectedResizeTo = value;
                NotifyOfPropertyChange(() => SelectedResizeTo);
            }
        }

        public Image SelectedImage
        {
            get { return m_SelectedImage; }
            set
            {
                // Compared by reference, so assigning a newly loaded Image with the same pixels
                // still raises a notification.
                if (ReferenceEquals(m_SelectedImage,value)) return;
                m_SelectedImage?.Dispose();
                m_SelectedImage = value;
                NotifyOfPropertyChange(() => SelectedImage);
            }
        }

        public string FirmwareDisplaySplashScreen
        {
            get { return m_firmwareDisplaySplashScreen; }
            set
            {
                if (m_firmwareDisplaySplashScreen == value) return;
                m_firmwareDisplaySplashScreen = value;
                NotifyOfPropertyChange(() => FirmwareDisplaySplashScreen);
            }
        }

        public string FirmwareDisplaySplashScreenPath
        {
            get { return m_firmwareDisplaySplashScreenPath; }
            set
            {
                if (m_firmwareDisplaySplashScreenPath == value) return;
                m_firmwareDisplaySplashScreenPath = value;
                NotifyOfPropertyChange(() => FirmwareDisplaySplashScreenPath);
                // Runs after the path is stored, so the file name always follows the path; a path
                // ending in logo.png gives logo.png. Only the name is written into the model data,
                // and addImages uses it as the copied file's name.
                FirmwareDisplaySplashScreen = Path.GetFileName(m_firmwareDisplaySplashScreenPath);
            }
        }
        #endregion

        #region Public methods

        public override void Save()
        {
            // Stops before any dialog when the family and product check fails.
            if (!checkFamilyProductBeforeSave())return;
            var msg = "Do you really want to save your model?";
            var title = "Save model";
            // The window manager hands the dialog to onSave, which decides the outcome; No is the
            // default result.
            IoC.Get<IWindowManagerEx>().ShowMessageBox(m_Root, msg, title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, onSave);
        }

        private void onSave(object dialog)
        {
            // Any result other than No goes ahead with the save.
            if (((Armonia.UI.ViewModels.MessageBox.MessageBox) dialog).GetResult() != MessageBoxResult.No)
            {
                TTMModelData newModelData = new TTMModelData();
                // A fresh ID is generated every time but is replaced by the existing ID when
                // editing, so an edited model keeps its identity and its folder name.
                string newModelId = generateModelUniqueId();
                if (m_Editing)
                {
                    newModelId = m_SelectedModel.UniqueId;
                }

                newModelData.UniqueId = newModelId;
                newModelData.Category = SelectedSerie;
                newModelData.DSPType = SelectedDspType;
                newModelData.Family = Family;
                newModelData.Name = ProductName;
                newModelData.Description = Description;
                newModelData.ImageAspectRatio = SelectedResizeTo;
                newModelData.PowersoftManufacturerCompatibility = PowersoftManufacturerCompatibility;
                newModelData.LoadSpeakerPresetLibrary = LoadSpeakerPresetLibrary;
                newModelData.AllowUserPreset = AllowUserPreset;

                newModelData.SelectedColorPalette = m_selectedColorPalette;
                newModelData.FirmwareDisplaySplashScreen = m_firmwareDisplaySplashScreen;

                newModelData.BasedOn = TTMBasedModel;
                newModelData.Image = new ModelImage();
                double? width = EnumToWidthHeightAttributeConverter.GetWidth.Convert(SelectedResizeTo, null, null, null) as double?;
                double? height = EnumToWidthHeightAttributeConverter.GetHeight.Convert(SelectedResizeTo, null, null, null) as double?;
                // Width and height come from attributes on the chosen RackAmpliImageSize and are
                // stored as strings. If either is missing, the save stops with
                // ArgumentNullException before the XML or any image is written.
                if (width != null && height != null)
                {
                    newModelData.Image.Width = width.Value.ToString();
                    newModelData.Image.Height = height.Value.ToString();
                }
                else throw new ArgumentNullException();

                newModelData.Image.Source = m_ModelImageFile;
                newModelData.Image.IsRackable = bool.TrueString;
                newModelData.IsCustom = true;
                newModelData.LastModified = DateTime.Now;
                if (m_Editing)
                {
                    // Marks the model as changed and carries over the edited model's remote cloud
                    // file reference.
                    newModelData.IsModified = true;
                    newModelData.RemoteCloudFile = m_SelectedModel.RemoteCloudFile;
                }

                if (m_Editing)
                {
                    if (m_SelectedModel != null)
                    {
                        // The edited model is deleted once its replacement is built, so a failed
                        // build leaves it in place.
                        ModelList.DeleteModel(m_SelectedModel, true);
                    }
                }

                //// Store metadata of the custom model.
                string modelFolder = SettingsManager.Istance.CreateModelPath(SelectedDspType, newModelData.UniqueId);
                // The metadata is written as UniqueId plus .xml, inside the folder that
                // CreateModelPath returns for this DSP type and ID.
                ModelDataProvider.StoreModelData(newModelData, Path.Combine(modelFolder, newModelData.UniqueId + ".xml"));

                // Images are copied after the XML exists; navigating back and calling the cloud
                // sync come only after both steps, so the sync follows all local writes.
                addImages(newModelData);
                
                ((RootShellPaneViewModel)m_Root).MoveBack();
                IoC.Get<ICloudDataManager>().Sync();
            }
          
        }

        /// <summary>
        /// Copies the chosen model image into the model's image folder under its own file name. If
        /// a splash screen was picked, it copies that file into the splash folder and also writes
        /// splash.bmp, converted to 480 by 272 with 24-bit RGB pixels.
        /// </summary>
        private void addImages(TTMModelData model)
        {
            // Save the preset image into the model ressources folder.
            if (File.Exists(m_ModelImageFilePath))
                File.Copy(m_ModelImageFilePath, Path.Combine(SettingsManager.Istance.GetImagePath(false, model.UniqueId, SelectedDspType), m_ModelImageFile));

            // File.Exists returns false for a null or empty path, so a splash screen that was
            // never picked is skipped without error.
            if (File.Exists(m_firmwareDisplaySplashScreenPath))
            {
                string finalPath = Path.Combine(SettingsManager.Istance.GetFirmwareDisplaySplashScreenPath(model.UniqueId, SelectedDspType), m_firmwareDisplaySplashScreen);
                string finalPathBmp = Path.Combine(SettingsManager.Istance.GetFirmwareDisplaySplashScreenPath(model.UniqueId, SelectedDspType), "splash.bmp");
                File.Copy(m_firmwareDisplaySplashScreenPath, finalPath);

                Utils.GenerateBitmapFile(FirmwareDisplaySplashScreenPath, finalPathBmp, System.Drawing.Imaging.PixelFormat.Format24bppRgb, 480, 272);
            }

        }

        public override void OnModelImagePathChanged()
        {
            base.OnModelImagePathChanged();
            // A blank path clears the preview and leaves SelectedResizeTo as it was.
            if(String.IsNullOrWhiteSpace(ModelImageFilePath))
            {
                SelectedImage = null;
                return;
            }
            
            SelectedImage = Image.FromFile(ModelImageFilePath);
            var modelWidth = SelectedImage.Width;
            var modelHeight = SelectedImage.Height;
            double modelRatio = getRatio(modelWidth, modelHeight);
            double minimumRatio = double.MaxValue;
            RackAmpliImageSize best = SelectedResizeTo;
            // Keeps the size whose ratio is closest to the image's ratio. For an image ratio of
            // 2.0 against entries 1.5 and 2.2, the differences are 0.5 and 0.2, so the 2.2 size
            // wins. Because the test is strict less-than, a tie keeps the entry met first, and an
            // empty map leaves the current size.
            foreach (var ttmpResize in m_resizeEnumAndRatioMap)
            {
                var ratio = Math.Abs(modelRatio - ttmpResize.Value);
                if (ratio < minimumRatio)
                {
                    best = ttmpResize.Key;
                    minimumRatio = ratio;
                }
            }
            SelectedResizeTo = best;
        }

        public override void SetModelDetails(ModelData model)
        {
            base.SetModelDetails(model);
            var ttmModelData = model as TTMModelData;
            // Only TTMModelData is accepted; anything else throws here, before any editing state
            // is set.
            if (ttmModelData == null) throw new NullReferenceException();

            m_Editing = true;
            m_editingTemporanyTempPath = Utils.GetTemporaryDirectory();
            m_SelectedModel = ttmModelData;

            // Editing works on a temporary copy of the stored image folder, so the model image and
            // splash paths set below point into that copy and not into the folder of the model
            // that onSave passes to DeleteModel.
            Utils.DirectoryCopy(SettingsManager.Istance.GetImagePath(false, ttmModelData.UniqueId, ttmModelData.DSPType),m_editingTemporanyTempPath,false);
            string originalFilePath = model.Image.Source;
            // A non-blank Resources value takes precedence over Image.Source as the image file
            // name.
            if (!String.IsNullOrWhiteSpace(model.Resources))
            {
                originalFilePath = ttmModelData.Resources;
            }
            if (!String.IsNullOrWhiteSpace(originalFilePath))
            {
                setModelImage(Path.Combine(m_editingTemporanyTempPath, originalFilePath));
            }
            // The product name is locked while editing; Clear then keeps it, and
            // OnSelectedSerieChanged returns early.
            ProductNameEnabled = false;
            ProductName = ttmModelData.Name;
            Family = ttmModelData.Family;
            SelectedDspType = ttmModelData.DSPType;
            Description = ttmModelData.Description;
            SelectedSerie = ttmModelData.Category;
            SelectedResizeTo = ttmModelData.ImageAspectRatio;
            PowersoftManufacturerCompatibility = ttmModelData.PowersoftManufacturerCompatibility;
            LoadSpeakerPresetLibrary = ttmModelData.LoadSpeakerPresetLibrary;
            AllowUserPreset = ttmModelData.AllowUserPreset;
            TTMBasedModel = ttmModelData.BasedOn;
            SelectedColorPalette = ttmModelData.SelectedColorPalette;
            if (!String.IsNullOrWhiteSpace(ttmModelData.FirmwareDisplaySplashScreen))
            {
                
                // Setting the path property also sets FirmwareDisplaySplashScreen to the file
                // name, which is looked up under FWSplash in the temporary copy.
                FirmwareDisplaySplashScreenPath = Path.Combine(m_editingTemporanyTempPath, "FWSplash", ttmModelData.FirmwareDisplaySplashScreen);
            }
            // Runs once all fields are loaded, since several of the setters above do not refresh
            // CanSave themselves.
            evaluateCanSave();
        }

        protected override void evaluateCanSave()
        {
            // The colour palette, resize choice and splash screen are optional; every text field
            // listed must be non-blank, and the family must have passed OnFamilyChanged.
            bool canSave = !String.IsNullOrWhiteSpace(ProductName) &&
                       !String.IsNullOrWhiteSpace(Family) &&
                       !String.IsNullOrWhiteSpace(ModelImageFilePath) &&
                       !String.IsNullOrWhiteSpace(SelectedSerie) &&
                       !String.IsNullOrWhiteSpace(TTMBasedModel) &&
                       !String.IsNullOrWhiteSpace(Description)&&
                       IsValidPresetManagerID;
            CanSave = canSave;
        }

        public override void Clear()
        {
            base.Clear();
            // While editing, the locked name is kept; the other fields below are always reset.
            if (!m_Editing) ProductName = String.Empty;
            Family = String.Empty;
            Description = String.Empty;
            ModelImageFilePath = null;
            ModelImage = String.Empty;
            AllowUserPreset = false;
            LoadSpeakerPresetLibrary = false;
            FirmwareDisplaySplashScreenPath = null;
        }

        public void SelectDisplaySplashScreen()
        {
            var ofd = new OpenFileDialog();
            ofd.Filter = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "TTMDisplayFirmwareImageFileFilter");
            ofd.CheckFileExists = true;
            ofd.CheckPathExists = true;
            ofd.Multiselect = false;
            ofd.Title = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "NewModelSelectModelImageFileTitle");
            ofd.ValidateNames = true;

            // ShowDialog returns false or null on cancel, and GetValueOrDefault turns both into
            // false, so the current splash path stays unchanged.
            if (ofd.ShowDialog().GetValueOrDefault())
            {
                FirmwareDisplaySplashScreenPath = ofd.FileName;
            }
        }


        public override void OnFamilyChanged()
        {
            // Collects the families of custom models with a different DSP type, so a family can be
            // reused only within the selected DSP type. If a model of another DSP type already has
            // family X, choosing X sets IsValidPresetManagerID to false and disables saving.
            var res = SettingsManager.Istance.GetCustomModels(false).Where(m => m.DSPType != SelectedDspType).Select(p => p.Family).ToList();
            IsValidPresetManagerID = !res.Contains(Family);
            base.OnFamilyChanged();
        }

   

        public override void OnSelectedSerieChanged()
        {
            // Returns early when editing, since SetModelDetails sets ProductNameEnabled to false.
            if (!ProductNameEnabled) return;
            // Only a family that still equals the product name is replaced, by the workspace
            // company name, a space and the series; a family the user typed differently is kept.
            if (Family == ProductName)
            {
                Family = String.Format("{0} {1}",
                                       IoC.Get<IOemLoginManager>().CurrentWorkspace.CompanyUserRole.BusinessCompany
                                          .CompanyName, SelectedSerie);
            }
            base.OnSelectedSerieChanged();
        }

      
        #endregion
    }
}
