/*
 * Base view model for the DSP-specific panes of the custom model wizard. It holds their shared
 * fields, such as product name, family, description, series, image path and DSP type, plus the
 * editing state. Several setters raise a change notification and then call a virtual On...Changed
 * hook whose default runs evaluateCanSave, which derived panes override to set CanSave. Activation
 * resets editing state and calls Clear, while derived panes enter editing through SetModelDetails
 * and write data in Save. Helpers derive ids by hashing text, reject family and name clashes with
 * stored custom models, rewrite DeviceFamilyId in an imported status file, and remove the
 * temporary image folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media;
using ArmoniaProManager.Plugin.CustomModelBuilder.Localization;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Audio.Entities.Status;
using PowersoftSDK.Entities;
using PowersoftSDK.Extensions;
using PowersoftSDK.Globalization;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.UI.ViewModels.WizardShell;
using PowersoftSDK.Windows.Dialogs;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using Caliburn.Micro;
using Image = System.Drawing.Image;
using PowersoftSDK.ArmoniaProMan.Common.Helpers;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels
{
    public class NewModelBaseViewModel : WizardShellPane
    {
        #region Variables

        /// <summary>
        /// Assigned by derived constructors.
        /// </summary>
        protected IAudioPluginHost m_Host;

        /// <summary>
        /// Written directly by OnActivate and derived SetModelDetails, so the Editing property's
        /// notification and OnEditingChanged hook do not run for those changes.
        /// </summary>
        protected bool m_Editing;
        protected bool m_CanSave;
        private string m_Description;
        private string m_Family;
        /// <summary>
        /// Bare file name of the chosen image, while m_ModelImageFilePath holds its full path.
        /// </summary>
        protected string m_ModelImageFile;
        protected string m_ModelImageFilePath;
        protected string m_SelectedSerie;
        private string m_ProductName;
        protected bool m_productNameEnabled;
        protected bool m_powersoftManufacturerCompatibility;

        private DspType m_SelectedDspType;

        /// <summary>
        /// Model being edited; null while a new model is being created.
        /// </summary>
        protected ModelData m_SelectedModel;

        /// <summary>
        /// temporany path for image editing
        /// </summary>
        protected string m_editingTemporanyTempPath;

        #endregion Variables

        #region Properties
        public DspType SelectedDspType
        {
            get
            {
                return m_SelectedDspType;
            }
            set
            {
                if (m_SelectedDspType == value)
                    return;

                m_SelectedDspType = value;
                NotifyOfPropertyChange(() => SelectedDspType);
                OnSelectedDspTypeChanged();
            }
        }

        public bool CanSave
        {
            get
            {
                return m_CanSave;
            }
            set
            {
                if (value == m_CanSave)
                {
                    return;
                }

                m_CanSave = value;
                NotifyOfPropertyChange(() => CanSave);
            }
        }

        public string ProductName
        {
            get
            {
                return m_ProductName;
            }
            set
            {
                // Family takes the name only while Family is null or empty; for example, typing
                // "A" sets Family to "A", and then typing "AB" leaves Family as "A".
                if (value != m_ProductName)
                {
                    m_ProductName = value;

                    NotifyOfPropertyChange(() => ProductName);

                    if (String.IsNullOrEmpty(Family))
                        Family = value;

                    OnProductNameChanged();
                }
            }
        }

        /// <summary>
        /// A change also runs OnFamilyChanged, whose default re-evaluates CanSave.
        /// </summary>
        public string Family
        {
            get
            {
                return m_Family;
            }
            set
            {
                if (value != m_Family)
                {
                    m_Family = value;
                    NotifyOfPropertyChange(() => Family);
                    OnFamilyChanged();
                }
            }
        }

        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                if (value != m_Description)
                {
                    m_Description = value;
                    NotifyOfPropertyChange(() => Description);
                    OnDescriptionChanged();
                }
            }
        }

        public bool Editing
        {
            get
            {
                return m_Editing;
            }
            set
            {
                if (m_Editing == value)
                {
                    return;
                }

                m_Editing = value;
                NotifyOfPropertyChange(() => Editing);
                OnEditingChanged();

            }
        }

        public bool ProductNameEnabled
        {
            get
            {
                return m_productNameEnabled;
            }
            set
            {
                if (m_productNameEnabled == value)
                    return;

                m_productNameEnabled = value;
                NotifyOfPropertyChange(() => ProductNameEnabled);
            }
        }

        public bool PowersoftManufacturerCompatibility
        {
            get
            {
                return m_powersoftManufacturerCompatibility;
            }
            set
            {
                if (m_powersoftManufacturerCompatibility == value)
                    return;

                m_powersoftManufacturerCompatibility = value;
                NotifyOfPropertyChange(() => PowersoftManufacturerCompatibility);
            }
        }

        /// <summary>
        /// Holds only the file name and runs no hook; setModelImage keeps it in step with
        /// ModelImageFilePath.
        /// </summary>
        public string ModelImage
        {
            get
            {
                return m_ModelImageFile;
            }
            set
            {
                if (m_ModelImageFile == value)
                    return;

                m_ModelImageFile = value;
                NotifyOfPropertyChange(() => ModelImage);
            }
        }

        /// <summary>
        /// A change runs OnModelImagePathChanged, which derived panes use to reload their preview.
        /// </summary>
        public string ModelImageFilePath
        {
            get
            {
                return m_ModelImageFilePath;
            }
            set
            {
                if (m_ModelImageFilePath == value)
                    return;

                m_ModelImageFilePath = value;
                NotifyOfPropertyChange(() => ModelImageFilePath);
                OnModelImagePathChanged();
            }
        }

        public string SelectedSerie
        {
            get
            {
                return m_SelectedSerie;
            }
            set
            {
                if (m_SelectedSerie == value)
                    return;

                m_SelectedSerie = value;
                NotifyOfPropertyChange(() => SelectedSerie);
                OnSelectedSerieChanged();
            }
        }

        /// <summary>
        /// Computed on each read from the stored custom models as distinct categories in ordinal
        /// order, so "b", "A", "a" come back as "A", "a", "b"; the list is empty when no custom
        /// models exist.
        /// </summary>
        public List<string> Series
        {
            get
            {
                var series = SettingsManager.Istance.GetCustomModels(false).Select(m => m.Category).Distinct().ToList();

                series.Sort((cat1, cat2) => string.Compare(cat1, cat2, StringComparison.Ordinal));
                return series;
            }
        }
        #endregion

        public NewModelBaseViewModel(Guid guid) : base(guid)
        {
        }

        /// <summary>
        /// The path is set first, running its hook, and the bare file name is then taken from the
        /// stored path.
        /// </summary>
        protected void setModelImage(string fileName)
        {
            ModelImageFilePath = fileName;
            ModelImage = Path.GetFileName(m_ModelImageFilePath);
        }

        #region Events
        /// <summary>
        /// Editing state is reset before Clear, so derived Clear overrides see m_Editing as false
        /// and reset the product name as well.
        /// </summary>
        protected override void OnActivate()
        {
            m_Editing = false;
            m_SelectedModel = null;
            ProductNameEnabled = true;
            Clear();
            base.OnActivate();
        }

        /// <summary>
        /// The base only re-evaluates CanSave; overrides call it first and then clear their own
        /// fields.
        /// </summary>
        public virtual void Clear()
        {
            evaluateCanSave();
        }

        public virtual void OnDescriptionChanged()
        {
            evaluateCanSave();
        }

        public virtual void OnFamilyChanged()
        {
            evaluateCanSave();
        }

        public virtual void OnEditingChanged()
        {
        }

        public virtual void OnModelImagePathChanged()
        {
            evaluateCanSave();
        }

        public virtual void OnSelectedSerieChanged()
        {
            evaluateCanSave();
        }

        public virtual void OnProductNameChanged()
        {
            evaluateCanSave();
        }

        public virtual void OnSelectedDspTypeChanged()
        {
            evaluateCanSave();
        }
        /// <summary>
        /// Does nothing by default; derived panes write their model here.
        /// </summary>
        public virtual void Save()
        {
        }

        /// <summary>
        /// The dialog allows one existing file; cancelling, or a null result, leaves the current
        /// image unchanged.
        /// </summary>
        public void SelectModelImage()
        {
            var fileDialog = new OpenFileDialog();
            fileDialog.Filter = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "NewModelSelectModelImageFileFilter");
            fileDialog.CheckFileExists = true;
            fileDialog.CheckPathExists = true;
            fileDialog.Multiselect = false;
            fileDialog.Title = LocalizationManager.GetResource<string>(Helper.LocalizationSource, "NewModelSelectModelImageFileTitle");
            fileDialog.ValidateNames = true;
            if (fileDialog.ShowDialog().GetValueOrDefault())
            {
                setModelImage(fileDialog.FileName);
            }
        }
        #endregion Events

        /// <summary>
        /// The id is the displayed manufacturer code, an underscore, and the hex form of
        /// GetOldHashCode of the trimmed, lower-cased name. Names that differ only in case or
        /// surrounding spaces give the same id, and ProductName must not be null.
        /// </summary>
        protected virtual string generateModelUniqueId()
        {
            return string.Format("{0}_{1}", IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.ManufacturerCodeDisplayed,
                ProductName.Trim().ToLower().GetOldHashCode().ToString("X"));
        }

        /// <summary>
        /// Empty by default, so CanSave keeps its value unless a derived pane overrides this.
        /// </summary>
        protected virtual void evaluateCanSave()
        {

        }

        #region Black Magic

        /// <summary>
        /// Runs two checks, and each failure shows an error box and returns false. A family clashes
        /// only with models of a different DSP type, while models of the same type may share it.
        /// The name check is skipped while editing. Both comparisons are exact and case-sensitive,
        /// and an empty family or name skips its check.
        /// </summary>
        protected bool checkFamilyProductBeforeSave()
        {
            IWindowManagerEx windowManager = IoC.Get<IWindowManagerEx>();
            List<ModelData> modelList = SettingsManager.Istance.GetCustomModels(false).ToList();
            var sameFamilyProduct = modelList.Where(model => { return model.DSPType != SelectedDspType && model.Family == Family; });

            if (!String.IsNullOrEmpty(Family) && sameFamilyProduct.Any())
            {
                windowManager.ShowMessageBox(m_Root, "The selected family is already assigned to a model which is using a different dsp type. Please specify a different family or delete the other product.",
                    "Save model", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, null);
                return false;
            }

            var sameProductName = modelList.Where(model => model.Name == ProductName);
            if (!String.IsNullOrEmpty(ProductName) && sameProductName.Any() && !m_Editing)
            {
                windowManager.ShowMessageBox(m_Root, "The selected product name is already assigned to another model. Please specify a different one.",
                    "Save model", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, null);
                return false;

            }

            return true;
        }

        /// <summary>
        /// Returns false when the status is null or its root registry lacks DeviceFamilyId.
        /// Otherwise it writes the derived family id to the root and to every child that has the
        /// key, and sets ModelId.
        /// </summary>
        protected bool changeAudioSystemStatusFamilyAndModel(ref AudioSystemStatusEntity status, string modelId, string category, string family, DspType dspType)
        {
            if (status == null || !status.Status.Registry.ContainsKey("DeviceFamilyId"))
            {
                return false;
            }

            int categoryFamilyId = getCategoryFamilyId(category, family, dspType);
            status.Status.Registry["DeviceFamilyId"] = categoryFamilyId;
            status.ModelId = modelId;
            foreach (BaseStatus child in status.ChildrenStatus)
            {
                if (child.Registry.ContainsKey("DeviceFamilyId"))
                    child.Registry["DeviceFamilyId"] = categoryFamilyId;
            }

            return true;
        }

        /// <summary>
        /// Imports the file, changes it in memory and exports it back to the same file name;
        /// nothing is written when the import gives null or the key is missing.
        /// </summary>
        protected void changePamFamilyAndModel(string fileName, string modelId, string category, string family, DspType dspType)
        {
            AudioSystemStatusEntity audioStatus;
            ArmoniaPamHelper.Import(fileName, out audioStatus);

            if (audioStatus == null)
                return;

            if (audioStatus.Status.Registry.ContainsKey("DeviceFamilyId"))
            {
                if (changeAudioSystemStatusFamilyAndModel(ref audioStatus, modelId, category, family, dspType))
                    ArmoniaPamHelper.Export(audioStatus, fileName);
            }
        }

        /// <summary>
        /// Hashes the manufacturer code, category, family and DSP type name joined by underscores,
        /// for example "X_C_F_Mezzo". Equal inputs give an equal id, and this uses ManufacturerCode
        /// rather than the displayed code that the model id uses.
        /// </summary>
        protected int getCategoryFamilyId(string category, string family, DspType dspType)
        {

            string manufacturerUniqueId = IoC.Get<IOemLoginManager>().CurrentWorkspace.OemCompany.ManufacturerCode;
            return (manufacturerUniqueId + "_" + category + "_" + family + "_" + dspType.ToString()).GetOldHashCode();
        }
        #endregion Black Magic

        /// <summary>
        /// The base only locks the product name; derived panes load the remaining fields.
        /// </summary>
        public virtual void SetModelDetails(ModelData model)
        {
            ProductNameEnabled = false;
        }

        /// <summary>
        /// deletes the temporary image folder
        /// </summary>
        public void DeleteTempFolder()
        {
            // Does nothing unless a temporary folder was created by editing.
            if (String.IsNullOrWhiteSpace(m_editingTemporanyTempPath))
                return;

            // Clearing the path lets a derived pane drop its preview of a file in this folder
            // before the delete.
            ModelImageFilePath = null;

            // A forced collection runs before the recursive delete, and any failure of the delete
            // is swallowed, leaving the folder in place; the path field is not reset, so a later
            // call tries again.
            GC.Collect();
            try
            {
                Directory.Delete(m_editingTemporanyTempPath, true);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Plain division, for example 150 by 20 gives 7.5; a zero height follows double rules and
        /// gives infinity or NaN.
        /// </summary>
        protected static double getRatio(double width, double height)
        {
            return width / height;
        }
    }
}
