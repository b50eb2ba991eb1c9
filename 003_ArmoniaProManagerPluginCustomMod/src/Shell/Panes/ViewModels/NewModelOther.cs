/*
 * Drives the form for creating or editing a custom model: product name, serie, family, DSP type,
 * template modules or a FLEXA base model, an image, a default preset and a fixed number of EEPROM
 * preset slots. Each change re-runs setCanSave to update CanSave. Choosing a DSP type loads that
 * type's module names and cached FlexaModel list, then setDspTypeDetails rebuilds the preset slots
 * and module visibility. Presets picked through a file dialog are accepted only when their
 * DeviceFamilyId matches the DSP-type/module id or the category/family id. Save validates and asks
 * for confirmation; onSave then writes the model XML, copies the preset and image files, navigates
 * back and syncs with the cloud.
 */
using ArmoniaProManager.Plugin.CustomModelBuilder.Model;
using ArmoniaProManager.Plugin.CustomModelBuilder.RootShell;
using Caliburn.Micro;
using PowersoftSDK.ArmoniaProMan.Common.Helpers;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Audio.Entities.Status;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Entities;
using PowersoftSDK.Extensions;
using PowersoftSDK.Globalization;
using PowersoftSDK.MVVM.Windows.Extensions;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using PowersoftSDK.Windows.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Serialization;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Xml.Serialization;
using LogManager = PowersoftSDK.Diagnostics.Logging.LogManager;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels
{
	public class NewModelOther : NewModelBaseViewModel
	{
		/// <summary>
		/// FlexaModel lists keyed by DSP type. A type's model files are deserialized on its first
		/// selection and reused for the life of this view model.
		/// </summary>
		private readonly Dictionary<DspType, List<FlexaModel>> m_cachedModels = new Dictionary<DspType, List<FlexaModel>>();

		/// <summary>
		/// The cached list for the current DSP type, shared with m_cachedModels rather than copied,
		/// and exposed through FlexaModels.
		/// </summary>
		private List<FlexaModel> m_availableModels;

		/// <summary>
		/// Module file names for the current DSP type. Mod1Modules returns this list as is;
		/// Mod2Modules filters it.
		/// </summary>
		private List<String> m_availableModules;

		private int m_EEPromPresetColumns;

		/// <summary>
		/// Preset slots, rebuilt by setDspTypeDetails. setCanSave, SetEEpromPreset and
		/// SetModelDetails index into it up to EEPromPresetsCount.
		/// </summary>
		private BindableCollection<PresetViewModel.PresetViewModel> m_EEPromPresets;

		private string m_lockingPassword;

		/// <summary>
		/// File name only, backing DefaultPreset; the full source path is kept in
		/// m_ModelPAMFilePath.
		/// </summary>
		private string m_ModelPAMFile;

		/// <summary>
		/// Full path of the default preset file, used as the copy source in onSave.
		/// </summary>
		private String m_ModelPAMFilePath;

		private FlexaModel m_SelectedFlexaModel;

		private string m_SelectedMod1Module;

		private string m_SelectedMod2Module;

		/// <summary>
		/// Module type of the module-1 selection; Mod2Modules keeps only modules of this type.
		/// </summary>
		private enModuleType m_SelectedModuleType;

		public string ProductNameLabel { get; set; }

		public string SeriesNameLabel { get; set; }

		public string FamilyLabel { get; set; }

		public string BasedOnLabel { get; set; }

		public string AmpModuleLabel { get; set; }

		public string FlexaModelsLabel { get; set; }

		public string DescriptionLabel { get; set; }

		public string EEPromPresetsHeader
		{
			get { return "EEProm presets"; }
		}

		public string ModelImageLabel { get; set; }

		public string DefaultPresetLabel { get; set; }

		public string SaveLabel { get; set; }

		public string ClearLabel { get; set; }

		public string ManufacturerLabelDescription { get; set; }

		public string ProductNameLabelDescription { get; set; }

		public string SeriesNameLabelDescription { get; set; }

		public string FamilyLabelDescription { get; set; }

		public string BasedOnLabelDescription { get; set; }

		public string AmpModuleLabelDescription { get; set; }

		public string DescriptionLabelDescription { get; set; }

		public string ModelImageLabelDescription { get; set; }

		public string DefaultPresetLabelDescription { get; set; }

		public string SaveLabelDescription { get; set; }

		public string ClearLabelDescription { get; set; }

		/// <summary>
		/// Holds the file name shown to the user. setModelDefaultPreset sets it together with the
		/// full path.
		/// </summary>
		public string DefaultPreset
		{
			get
			{
				return m_ModelPAMFile;
			}
			set
			{
				m_ModelPAMFile = value;
				NotifyOfPropertyChange(() => DefaultPreset);
			}
		}

		public bool DspTypeVisible { get; private set; }

		public bool FlexaModelsVisible { get; set; }

		/// <summary>
		/// Collapsed removes the FLEXA list from the layout, while the module selectors below use
		/// Hidden so they keep their space.
		/// </summary>
		public Visibility FlexaModelsVisibility
		{
			get { return FlexaModelsVisible ? Visibility.Visible : Visibility.Collapsed; }
		}

		public bool Module1Visible { get; set; }

		public Visibility Mod1Modules2Visibility
		{
			get { return Module1Visible ? Visibility.Visible : Visibility.Hidden; }
		}

		public bool Module2Visible { get; set; }

		public Visibility Mod2Modules2Visibility
		{
			get { return Module2Visible ? Visibility.Visible : Visibility.Hidden; }
		}

		/// <summary>
		/// The reference check skips redundant notifications. CanSave is recomputed because FLEXA
		/// models need a selected base model.
		/// </summary>
		public FlexaModel SelectedFlexaModel
		{
			get
			{
				return m_SelectedFlexaModel;
			}
			set
			{
				if (m_SelectedFlexaModel == value)
					return;

				m_SelectedFlexaModel = value;
				NotifyOfPropertyChange(() => SelectedFlexaModel);
				setCanSave();
			}
		}

		public string SelectedMod1Module
		{
			get
			{
				return m_SelectedMod1Module;
			}
			// Choosing module 1 also rebuilds the preset slots and clears the default preset
			// through setDspTypeDetails, so presets picked earlier are lost.
			set
			{
				if (value != m_SelectedMod1Module)
				{
					m_SelectedMod1Module = value;
					setDspTypeDetails();

					ModuleData module = null;
					// If no ModuleData is found, m_SelectedModuleType keeps its previous value.
					module = SettingsManager.Istance.GetModule(SelectedDspType, "", m_SelectedMod1Module);

					if (module != null)
						m_SelectedModuleType = module.ModuleType;
					NotifyOfPropertyChange(() => SelectedMod1Module);
					// Mod2Modules is filtered by module 1's type, so its list has to be re-read.
					NotifyOfPropertyChange(() => Mod2Modules);
					setCanSave();
				}
			}
		}

		public string SelectedMod2Module
		{
			get
			{
				return m_SelectedMod2Module;
			}
			set
			{
				if (value != m_SelectedMod2Module)
				{
					m_SelectedMod2Module = value;
					NotifyOfPropertyChange(() => SelectedMod2Module);
					setCanSave();
				}
			}
		}

		public bool IsRackable { get; set; }

		public bool CustomFirmwareFeed { get; set; }

		/// <summary>
		/// The custom firmware option is kept in the model data but never shown.
		/// </summary>
		public Visibility CustomFirmwareFeedVisibility
		{
			get { return Visibility.Collapsed; }
		}

		public List<string> Mod1Modules
		{
			get
			{
				return m_availableModules;
			}
		}

		public List<FlexaModel> FlexaModels
		{
			get
			{
				return m_availableModels;
			}
		}

		public BindableCollection<PresetViewModel.PresetViewModel> EEPromPresets
		{
			get
			{
				return m_EEPromPresets;
			}
			set
			{
				m_EEPromPresets = value;
				NotifyOfPropertyChange(() => EEPromPresets);
				NotifyOfPropertyChange(() => EEPromPresetsCount);
				NotifyOfPropertyChange(() => EEPromPresetsVisibility);
				NotifyOfPropertyChange(() => EEPromPresetColumns);
			}
		}

		/// <summary>
		/// Layout of the preset grid per DSP type: Network8 shows its 10 slots in 4 columns; the
		/// default types show 4 slots in 2 columns; Armonia, ArmoniaC and FLEXA have no slots, so
		/// 0.
		/// </summary>
		public int EEPromPresetColumns
		{
			get
			{
				switch (SelectedDspType)
				{
					case DspType.Network8:
						return 4;
					case DspType.Armonia:
					case DspType.ArmoniaC:
					case DspType.FLEXA:
						return 0;
					default:
						return 2;
				}
			}
			set
			{
				m_EEPromPresetColumns = value;
				NotifyOfPropertyChange(() => EEPromPresetColumns);
			}
		}

		/// <summary>
		/// Number of EEPROM preset slots. setDspTypeDetails creates this many entries, and
		/// setCanSave and the slot setters bound their indexes by it. For example, ArmoniaPlus has
		/// no case of its own and gets 4.
		/// </summary>
		public int EEPromPresetsCount
		{
			get
			{
				switch (SelectedDspType)
				{
					case DspType.Network8:
						return 10;
					case DspType.Armonia:
					case DspType.ArmoniaC:
					case DspType.FLEXA:
						return 0;
					default:
						return 4;
				}
			}
		}

		public Visibility EEPromPresetsVisibility
		{
			get { return EEPromPresetsCount <= 0 ? Visibility.Collapsed : Visibility.Visible; }
		}

		public Visibility DefaultPresetVisibility
		{
			get { return SelectedDspType != DspType.FLEXA ? Visibility.Visible : Visibility.Collapsed; }
		}

		/// <summary>
		/// With no module 1 chosen, every module is offered. Otherwise each module is looked up
		/// again and kept only if its ModuleType equals module 1's. For example, if module 1 is
		/// type X, only type-X modules can be chosen as module 2. The list is rebuilt on every
		/// read.
		/// </summary>
		public List<String> Mod2Modules
		{
			get
			{
				if (String.IsNullOrEmpty(SelectedMod1Module))
					return m_availableModules;

				List<string> compatibleModules = new List<string>();
				foreach (string original in m_availableModules)
				{
					var modData = SettingsManager.Istance.GetModule(SelectedDspType, "", original);
					if (modData.ModuleType == m_SelectedModuleType)
					    compatibleModules.Add(original);
				}
				return compatibleModules;
			}
		}

		/// <summary>
		/// Only required by setCanSave when at least one preset slot is locked.
		/// </summary>
		public string LockingPassword
		{
			get
			{
				return m_lockingPassword;
			}
			set
			{
				if (value != m_lockingPassword)
				{
					m_lockingPassword = value;
					NotifyOfPropertyChange(() => LockingPassword);
					setCanSave();
				}
			}
		}

		/// <summary>
		/// Read from the current OEM workspace on every access; OnActivate raises the change so the
		/// view refreshes it.
		/// </summary>
		public string Manufacturer
		{
			get
			{
				return IoC.Get<IOemLoginManager>().CurrentWorkspace.CompanyUserRole.BusinessCompany.CompanyName;
			}
		}

		/// <summary>
		/// A null host is rejected before anything else is set. The remaining lines load every
		/// label and tooltip text from the localization source.
		/// </summary>
		public NewModelOther(RootShellPaneViewModel root, PowersoftSDK.Audio.Entities.IAudioPluginHost host)
			: base(new Guid("{05BAD2E1-DF30-4549-A162-75B2B2DE3A24}"))
		{
			if (host == null)
				throw new InvalidOperationException(LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, "Error_InvalidApplicationHost"));

			m_Host = host;
			m_Root = root;

			this.SetLocalized(x => x.ProductNameLabel, Localization.Helper.LocalizationSource, "NewModelProductNameLabel");
			this.SetLocalized(x => x.SeriesNameLabel, Localization.Helper.LocalizationSource, "NewModelSeriesNameLabel");
			this.SetLocalized(x => x.FamilyLabel, Localization.Helper.LocalizationSource, "NewModelFamilyLabel");
			this.SetLocalized(x => x.BasedOnLabel, Localization.Helper.LocalizationSource, "NewModelBasedOnLabel");
			this.SetLocalized(x => x.AmpModuleLabel, Localization.Helper.LocalizationSource, "NewModelAmpModuleLabel");
			this.SetLocalized(x => x.FlexaModelsLabel, Localization.Helper.LocalizationSource, "FlexaModelsLabel");
			this.SetLocalized(x => x.DescriptionLabel, Localization.Helper.LocalizationSource, "NewModelDescriptionLabel");
			this.SetLocalized(x => x.ModelImageLabel, Localization.Helper.LocalizationSource, "NewModelModelImageLabel");
			this.SetLocalized(x => x.DefaultPresetLabel, Localization.Helper.LocalizationSource, "NewModelDefaultPresetLabel");
			this.SetLocalized(x => x.SaveLabel, Localization.Helper.LocalizationSource, "NewModelSaveLabel");
			this.SetLocalized(x => x.ClearLabel, Localization.Helper.LocalizationSource, "NewModelClearLabel");

			this.SetLocalized(x => x.ManufacturerLabelDescription, Localization.Helper.LocalizationSource, "NewModelManufacturerLabelDescription");
			this.SetLocalized(x => x.ProductNameLabelDescription, Localization.Helper.LocalizationSource, "NewModelProductNameLabelDescription");
			this.SetLocalized(x => x.SeriesNameLabelDescription, Localization.Helper.LocalizationSource, "NewModelSeriesNameLabelDescription");
			this.SetLocalized(x => x.FamilyLabelDescription, Localization.Helper.LocalizationSource, "NewModelFamilyLabelDescription");
			this.SetLocalized(x => x.BasedOnLabelDescription, Localization.Helper.LocalizationSource, "NewModelBasedOnLabelDescription");
			this.SetLocalized(x => x.AmpModuleLabelDescription, Localization.Helper.LocalizationSource, "NewModelAmpModuleLabelDescription");
			this.SetLocalized(x => x.DescriptionLabelDescription, Localization.Helper.LocalizationSource, "NewModelDescriptionLabelDescription");
			this.SetLocalized(x => x.ModelImageLabelDescription, Localization.Helper.LocalizationSource, "NewModelModelImageLabelDescription");
			this.SetLocalized(x => x.DefaultPresetLabelDescription, Localization.Helper.LocalizationSource, "NewModelDefaultPresetLabelDescription");
			this.SetLocalized(x => x.SaveLabelDescription, Localization.Helper.LocalizationSource, "NewModelSaveLabelDescription");
			this.SetLocalized(x => x.ClearLabelDescription, Localization.Helper.LocalizationSource, "NewModelClearLabelDescription");
		}

		/// <summary>
		/// Maps a DSP type to a fixed GUID string and returns its GetOldHashCode value;
		/// validatePreset compares this number with a preset's DeviceFamilyId. For DspModule the
		/// GUID is chosen by the module name's prefix. A null module returns -1, and types without
		/// a case hash an empty familyGuid.
		/// </summary>
		private int getDeviceFamilyId(DspType dspType, string module = "")
		{
			string familyGuid = string.Empty;
			switch (dspType)
			{
				case DspType.FLEXA:
					familyGuid = "{B3730E5D-097A-444C-8001-873E68A7EE04}";
					break;
				case DspType.Armonia:
					familyGuid = "{63A45A21-0F47-4400-91FE-B3B946EC58F5}";
					break;
				case DspType.ArmoniaC:
					familyGuid = "{1BEA4035-DE59-4129-B3D9-387E29957FBD}";
					break;
				case DspType.ArmoniaPlus:
					familyGuid = "{670254BB-E2C4-4B19-8610-218380EEABAE}";
					break;
				case DspType.Network8:
					familyGuid = "{5EDA19CB-A5AB-44D4-B596-FF5106FA4327}";
					break;
				case DspType.Network12:
					familyGuid = "{5F5A24E0-BBDF-4B87-8530-BEFBAB3617E8}";
					break;
				case DspType.ArmoniaBridge:
					familyGuid = "A9B8468C-C2B9-4BEB-8C94-D32DAEBA66B3";
					break;
				case DspType.DspModule:
					{
						if (module == null)
						{
							return -1;
						}
						// The prefix match ignores case: a name such as "LiteMod..." becomes
						// "litemod..." and takes the second branch.
						if (module.ToLower().StartsWith("digimod"))
						{
							familyGuid = "1F99F35B-3D16-459D-8C12-41C7997D6663";
						}
						else if (module.ToLower().StartsWith("litemod"))
						{
							familyGuid = "15EB3038-6092-4C1C-B234-CC22E1B6A7E1";
						}
						else if (module.ToLower().StartsWith("minimod"))
						{
							familyGuid = "7370B232-FF66-49FA-8EA0-1F2331BCDE74";
						}
						else if (module.ToLower().StartsWith("mdrive"))
						{
							familyGuid = "46F758CB-4ECC-4A1C-81A9-9BCCA154F453";
						}
						else if (module.ToLower().StartsWith("ipal"))
						{
							familyGuid = "46F758CB-4ECC-4A1C-81A9-9BCCA154F453";
						}
						break;
					}
			}
			return familyGuid.GetOldHashCode();
		}

		/// <summary>
		/// Callback of the confirmation box shown by Save; nothing is written unless the answer is
		/// Yes.
		/// </summary>
		private void onSave(object dialog)
		{
			if (((Armonia.UI.ViewModels.MessageBox.MessageBox)dialog).GetResult() == MessageBoxResult.Yes)
			{
				ModelData modelDatum = new ModelData();
				// A new id is generated in every case, but an edit reuses the existing one so the
				// model keeps its identity and storage paths.
				String uniqueId = generateModelUniqueId();

				if (m_Editing)
					uniqueId = m_SelectedModel.UniqueId;

				modelDatum.UniqueId = uniqueId;
				modelDatum.Category = SelectedSerie;
				modelDatum.DSPType = SelectedDspType;
				modelDatum.PowersoftManufacturerCompatibility = PowersoftManufacturerCompatibility;
				// FLEXA models are based on the chosen FLEXA model's id. Other types derive
				// BasedOn from module 1's UniqueID, which Save has already checked when module 1
				// is shown.
				if (SelectedDspType == DspType.FLEXA)
				{
					modelDatum.BasedOn = SelectedFlexaModel.ModelId;
				}
				else
				{
					ModuleData module = SettingsManager.Istance.GetModule(SelectedDspType, "", SelectedMod1Module);
					modelDatum.BasedOn = PowersoftSDK.ArmoniaProMan.Common.Utils.GetBasedOnIdentifier(SelectedDspType, module.UniqueID);
				}

				modelDatum.ModulesCount = PowersoftSDK.ArmoniaProMan.Common.Utils.GetModelModules(SelectedDspType);
				modelDatum.Modules = new List<String>();
				// Only visible selections are stored: two modules for Network8, one for the
				// default types, none for FLEXA, Armonia and ArmoniaC.
				if (Module1Visible)
					modelDatum.Modules.Add(SelectedMod1Module);
				if (Module2Visible)
					modelDatum.Modules.Add(SelectedMod2Module);

				modelDatum.Family = Family;
				modelDatum.Image = new ModelImage();

				// A XAML image is stored as Resources by file name, without dimensions. Other
				// images are opened to read their width and height, which are stored as strings.
				if (Path.GetExtension(m_ModelImageFilePath).ToLower() == ".xaml")
				{
					modelDatum.Resources = m_ModelImageFile;
				}
				else
				{
					try
					{
						// The using block closes the image file before it is copied later in
						// onSave.
						using (var image = System.Drawing.Image.FromFile(m_ModelImageFilePath))
						{
							modelDatum.Image.Width = image.Width.ToString();
							modelDatum.Image.Height = image.Height.ToString();
						}
					    modelDatum.Image.Source = m_ModelImageFile;
					}
					catch (OutOfMemoryException ex)
					{
						ex.LogAsError();
						IoC.Get<IWindowManagerEx>().ShowMessageBox(m_Root.FindParents<PowersoftSDK.UI.ViewModels.Shell.Shell>().FirstOrDefault(), "The selected image is too large to be processed.\nPlease upload a smaller image and try again.", ex.Message, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, null, null);
						// Any image failure returns before the old model is deleted or anything is
						// written, so an edit leaves the stored model untouched.
						return;
					}
					catch (Exception ex)
					{
						ex.LogAsError();
						IoC.Get<IWindowManagerEx>().ShowMessageBox(m_Root.FindParents<PowersoftSDK.UI.ViewModels.Shell.Shell>().FirstOrDefault(), "The selected image cannot be processed.\nPlease upload a different image and try again.", ex.Message, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, null, null);
						return;
					}
				}
				modelDatum.Image.IsRackable = IsRackable.ToString();
				// Every custom model is stored with one rack slot.
				modelDatum.Image.RackSlots = "1";
				modelDatum.IsCustom = true;
				modelDatum.Name = ProductName;
				modelDatum.Description = Description;
				modelDatum.DefaultPam = DefaultPreset;
				modelDatum.LockingPassword = LockingPassword;
				modelDatum.CustomFirmwareFeed = CustomFirmwareFeed;
				modelDatum.LastModified = DateTime.Now;
				// An edit keeps the model's cloud file reference and is marked as modified.
				if (m_Editing)
				{
					modelDatum.IsModified = true;
					modelDatum.RemoteCloudFile = m_SelectedModel.RemoteCloudFile;
				}

				// The old model is removed before the new data is written under the same unique
				// id.
				if ((m_Editing) && (m_SelectedModel != null))
				    ModelList.DeleteModel(m_SelectedModel,false);

				// Both folders are derived from the unique id, so an edit writes back to the same
				// place.
				String uniqueModelPath = SettingsManager.Istance.CreateModelPath(SelectedDspType, modelDatum.UniqueId);
				String uniquePamPath = SettingsManager.Istance.GetPamPath(false, modelDatum.UniqueId, SelectedDspType);

				// Every file in the preset folder is deleted first, so presets dropped during an
				// edit do not remain. When editing, the sources were copied to a temporary folder
				// by SetModelDetails, so they survive this wipe.
				var di = new DirectoryInfo(uniquePamPath);
				foreach (var fi in di.GetFiles())
				{
					fi.Delete();
				}
				// Each slot is recorded in EEPromPresetsList, even one with an empty name, with
				// its lock flag. A file is copied only if its source exists and no file of that
				// name was already copied. The copy, not the source, is then passed to
				// changePamFamilyAndModel with the new id, category and family.
				foreach (var eprom in EEPromPresets)
				{
					if (!String.IsNullOrEmpty(eprom.PresetName))
					{
						if ((File.Exists(eprom.PresetFile)) && (!File.Exists(Path.Combine(uniquePamPath, eprom.PresetName))))
						{
							File.Copy(eprom.PresetFile, Path.Combine(uniquePamPath, eprom.PresetName));
							changePamFamilyAndModel(Path.Combine(uniquePamPath, eprom.PresetName), modelDatum.UniqueId, modelDatum.Category, modelDatum.Family, SelectedDspType);
						}
					}
					modelDatum.EEPromPresetsList.Add(new EEPromPreset(eprom.PresetName, eprom.IsLocked));
				}

				// The model XML is named after its unique id inside the model folder.
				ModelDataProvider.StoreModelData(modelDatum, Path.Combine(uniqueModelPath, modelDatum.UniqueId + ".xml"));

				// A failure here is reported, but the XML already stored is kept and navigation
				// and sync still run.
				try
				{
					if (File.Exists(m_ModelImageFilePath))
						File.Copy(m_ModelImageFilePath, Path.Combine(SettingsManager.Istance.GetImagePath(false, modelDatum.UniqueId, SelectedDspType), m_ModelImageFile), true);

					// The default preset is copied only when it has a name and its source file
					// still exists.
					if ((!String.IsNullOrEmpty(modelDatum.DefaultPam)) && (File.Exists(m_ModelPAMFilePath)))
					{
						File.Copy(m_ModelPAMFilePath, Path.Combine(uniquePamPath, m_ModelPAMFile), true);
						changePamFamilyAndModel(Path.Combine(uniquePamPath, m_ModelPAMFile), modelDatum.UniqueId, modelDatum.Category, modelDatum.Family, SelectedDspType);

					}
				}
				catch (Exception ex)
				{
					ex.LogAsError();
					IoC.Get<IWindowManagerEx>().ShowMessageBox(m_Root.FindParents<PowersoftSDK.UI.ViewModels.Shell.Shell>().FirstOrDefault(), "The model image or default preset could not be copied into the model.\nPlease edit the model and select them again.", ex.Message, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, null, null);
				}

				((RootShellPaneViewModel)m_Root).MoveBack();
				IoC.Get<ICloudDataManager>().Sync();
			}
		}

		/// <summary>
		/// Shows a file dialog for a preset. It returns the path only when a file was chosen and
		/// passes validatePreset; otherwise it returns an empty string. selected tells whether a
		/// file was chosen, valid whether it matched; a mismatch is reported to the user here.
		/// </summary>
		private string selectPreset(out bool selected, out bool valid)
		{
			OpenFileDialog dialog = new OpenFileDialog();

			valid = false;
			selected = false;
			dialog.Filter = LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, "NewModelSelectDefaultPamFileFilter");
			dialog.CheckFileExists = true;
			dialog.CheckPathExists = true;
			dialog.Multiselect = false;
			dialog.Title = LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, "NewModelSelectDefaultPamFileTitle");
			dialog.ValidateNames = true;

			if (dialog.ShowDialog().GetValueOrDefault())
			{
				selected = true;
				if (validatePreset(dialog.FileName, SelectedDspType, SelectedSerie, Family, SelectedMod1Module))
				{
					valid = true;
					return dialog.FileName;
				}
				else
				{
					valid = false;
					IoC.Get<IWindowManagerEx>().ShowMessageBox(m_Root.FindParents<PowersoftSDK.UI.ViewModels.Shell.Shell>().FirstOrDefault(), "The selected preset is not compatible with the custom model you are creating. Please select a preset of the same Dsp type or of the same Serie.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, null, null);
				}
			}
			return "";
		}

		/// <summary>
		/// Combines the form's requirements into CanSave. Visible module selectors need a value,
		/// FLEXA needs a base model, and name, serie, DSP type and description must be set. Except
		/// for Network8, every one of the EEPromPresetsCount slots needs a file. Any locked slot
		/// adds the password. For example, an ArmoniaPlus model with all fields set but 3 of its 4
		/// slots filled cannot be saved.
		/// </summary>
		private void setCanSave()
		{
			bool module1Valid = !this.Module1Visible || !string.IsNullOrEmpty(this.SelectedMod1Module);
			bool module2Valid = !this.Module2Visible || !string.IsNullOrEmpty(this.SelectedMod2Module);
			bool hasProductName = !string.IsNullOrEmpty(this.ProductName);
			bool hasSerie = !string.IsNullOrEmpty(this.SelectedSerie);
			bool hasDspType = this.SelectedDspType != DspType.Undefined;
			bool hasDescription = !string.IsNullOrEmpty(this.Description);
			bool flexaModelValid = !this.FlexaModelsVisible || (this.SelectedFlexaModel != null);
			bool canSave = module1Valid && module2Valid && flexaModelValid && hasProductName && hasDspType && hasSerie && hasDescription;
			if (canSave && (this.SelectedDspType != DspType.Network8))
			{
				for (int i = 0; i < this.EEPromPresetsCount; i++)
				{
					if (string.IsNullOrEmpty(this.EEPromPresets[i].PresetFile))
					{
						canSave = false;
						break;
					}
				}
			}
			if (canSave && (this.EEPromPresets.FirstOrDefault(p => p.IsLocked) != null))
			{
				canSave = canSave && !string.IsNullOrEmpty(this.LockingPassword);
			}
			this.CanSave = canSave;
		}

		/// <summary>
		/// Resets the form for the current DSP type: clears the default preset, sets the FLEXA list
		/// and module visibility, and replaces the slot collection with EEPromPresetsCount empty
		/// PresetViewModels. Assigning EEPromPresets raises the slot notifications; the visibility
		/// notifications are raised by OnSelectedDspTypeChanged.
		/// </summary>
		private void setDspTypeDetails()
		{
			DefaultPreset = String.Empty;
			FlexaModelsVisible = false;
			switch (SelectedDspType)
			{
				case DspType.Network8:
					// The list argument only sets capacity; the slots themselves are added by the
					// loop below.
					this.EEPromPresets = new BindableCollection<PresetViewModel.PresetViewModel>(new List<PresetViewModel.PresetViewModel>(10));
					this.Module1Visible = true;
					this.Module2Visible = true;
					break;

				case DspType.FLEXA:
					this.FlexaModelsVisible = true;
					this.EEPromPresets = new BindableCollection<PresetViewModel.PresetViewModel>();
					this.Module1Visible = false;
					this.Module2Visible = false;
					break;

				case DspType.Armonia:
				case DspType.ArmoniaC:
					this.EEPromPresets = new BindableCollection<PresetViewModel.PresetViewModel>();
					this.Module1Visible = false;
					this.Module2Visible = false;
					break;

				default:
					this.EEPromPresets = new BindableCollection<PresetViewModel.PresetViewModel>(new List<PresetViewModel.PresetViewModel>(4));
					this.Module1Visible = true;
					this.Module2Visible = false;
					break;
			}

			for (int i = 0; i < EEPromPresetsCount; i++)
			{
				this.EEPromPresets.Add(new PresetViewModel.PresetViewModel());
			}
		}

		/// <summary>
		/// Keeps the full path for copying, and the file name for display and for storage in
		/// ModelData.
		/// </summary>
		private void setModelDefaultPreset(string fileName)
		{
			m_ModelPAMFilePath = fileName;
			DefaultPreset = Path.GetFileName(m_ModelPAMFilePath);
		}

		/// <summary>
		/// Imports the preset. Any import exception leaves entity null and the preset is rejected,
		/// as is one without a DeviceFamilyId entry. It is accepted when that id equals the
		/// DSP-type/module id from getDeviceFamilyId or the id from getCategoryFamilyId for the
		/// serie and family.
		/// </summary>
		private bool validatePreset(string fileName, DspType dspType, string category, string family, string moduleSelected)
		{
			AudioSystemStatusEntity entity = null;

			try
			{
				ArmoniaPamHelper.Import(fileName, out entity);
			}
			catch
			{
			}

			if (entity != null)
			{
				if (entity.Status.Registry.ContainsKey("DeviceFamilyId"))
				{
					if ((int)entity.Status.Registry["DeviceFamilyId"] == this.getDeviceFamilyId(dspType, moduleSelected) || (int)entity.Status.Registry["DeviceFamilyId"] == this.getCategoryFamilyId(category, family, dspType))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The DSP type selector is shown again on each activation; SetModelDetails hides it for
		/// FLEXA models.
		/// </summary>
		protected override void OnActivate()
		{
			DspTypeVisible = true;
			NotifyOfPropertyChange(() => Manufacturer);
			
			base.OnActivate();
		}

		/// <summary>
		/// When editing, the product name is kept because SetModelDetails has locked it. The
		/// modules are cleared through their setters, while the DSP type is still set, before the
		/// DSP type is reset.
		/// </summary>
		public override void Clear()
		{
			if (!m_Editing)
			{
				ProductName = "";
				NotifyOfPropertyChange(() => ProductName);
			}
			Family = "";
			NotifyOfPropertyChange(() => Family);
			Description = "";
			NotifyOfPropertyChange(() => Description);
			SelectedSerie = null;
			NotifyOfPropertyChange(() => SelectedSerie);
			SelectedMod1Module = null;
			SelectedMod2Module = null;
			SelectedFlexaModel = null;
			SelectedDspType = DspType.Undefined;
			NotifyOfPropertyChange(() => SelectedDspType);
			IsRackable = false;

			NotifyOfPropertyChange(() => IsRackable);
			CustomFirmwareFeed = false;
			NotifyOfPropertyChange(() => CustomFirmwareFeed);
			DefaultPreset = string.Empty;
			ModelImage = string.Empty;
			LockingPassword = string.Empty;
			NotifyOfPropertyChange(() => LockingPassword);
		}

		/// <summary>
		/// Empties a slot's file. An out-of-range index changes nothing, but CanSave is still
		/// recomputed.
		/// </summary>
		public void DelEEpromPreset(int index)
		{
			if (index >= 0 && index < EEPromPresetsCount)
			{
				EEPromPresets[index].PresetFile = null;
			}
			setCanSave();
		}

		/// <summary>
		/// Runs when the DSP type changes. It loads the type's module names and, on the first visit
		/// only, deserializes each model file as a FlexaModel. A file that fails is logged and
		/// skipped. It then resets the form through setDspTypeDetails and refreshes every dependent
		/// list and visibility.
		/// </summary>
		public override void OnSelectedDspTypeChanged()
		{
			this.m_availableModules = SettingsManager.Istance.GetModulesFiles(base.SelectedDspType, "");

			if (!m_cachedModels.ContainsKey(SelectedDspType))
			{
				var files = SettingsManager.Istance.GetModelsFilesWithPath(base.SelectedDspType, "");
				// The entry is created before reading, so a type whose files all fail is still
				// cached and not read again.
				this.m_cachedModels[SelectedDspType] = new List<FlexaModel>();

				foreach (var file in files)
				{
					var serializer = XmlSerializerCache.Default.GetSerializer(typeof(FlexaModel));

					using (var reader = XmlReader.Create(file))
					{
						try
						{
							this.m_cachedModels[SelectedDspType].Add((FlexaModel)serializer.Deserialize(reader));
						}
						catch (Exception)
						{
							LogManager.WriteWarning("Cannot deserialize FlexaMode at path" + file);
						}
					}
				}
			}

			this.m_availableModels = this.m_cachedModels[SelectedDspType];
			setDspTypeDetails();
			NotifyOfPropertyChange(() => Mod1Modules);
			NotifyOfPropertyChange(() => Mod2Modules);
			NotifyOfPropertyChange(() => FlexaModels);
			NotifyOfPropertyChange(() => Mod2Modules2Visibility);
			NotifyOfPropertyChange(() => Mod1Modules2Visibility);
			NotifyOfPropertyChange(() => FlexaModelsVisibility);
			NotifyOfPropertyChange(() => DefaultPresetVisibility);
			setCanSave();
		}

		/// <summary>
		/// Checks run in order and stop at the first failure: module 1 set, module 1 has a
		/// UniqueID, module 2 set, image present. An edit with no image file name may skip the
		/// image check. checkFamilyProductBeforeSave runs last, and the confirmation box defaults
		/// to No and hands the answer to onSave.
		/// </summary>
		public override void Save()
		{
			IWindowManagerEx windowManager = IoC.Get<IWindowManagerEx>();
			if ((Module1Visible) && (String.IsNullOrEmpty(SelectedMod1Module)))
			{
				windowManager.ShowMessageBox(m_Root, "Please specify a valid module to be used as template for the new model module 1.", "Save model", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
				return;
			}

			ModuleData module = SettingsManager.Istance.GetModule(SelectedDspType, "", SelectedMod1Module);

			if ((Module1Visible) && (String.IsNullOrEmpty(module.UniqueID)))
			{
				windowManager.ShowMessageBox(m_Root, "The selected module doesn't contains a valid UniqueID. Please check the module file and add a valid UniqueID.", "Save model", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
				return;
			}


			if ((Module2Visible) && (String.IsNullOrEmpty(SelectedMod2Module)))
			{
				windowManager.ShowMessageBox(m_Root, "Please specify a valid module to be used as template for the new model module 2.", "Save model", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
				return;
			}

			if (String.IsNullOrEmpty(m_ModelImageFilePath) || !File.Exists(m_ModelImageFilePath))
			{
				if (!m_Editing || !String.IsNullOrEmpty(m_ModelImageFile))
				{
					windowManager.ShowMessageBox(m_Root, "Please specify a valid model image.", "Save model", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
					return;
				}
			}

			if (!checkFamilyProductBeforeSave())
				return;

			windowManager.ShowMessageBox(m_Root, "Do you really want to save your model?", "Save model", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, onSave);
		}

		/// <summary>
		/// A cancelled dialog leaves the current image unchanged.
		/// </summary>
		public void SelectModelImage()
		{
			OpenFileDialog dialog = new OpenFileDialog();

			dialog.Filter = LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, "NewModelSelectModelImageFileFilter");
			dialog.CheckFileExists = true;
			dialog.CheckPathExists = true;
			dialog.Multiselect = false;
			dialog.Title = LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, "NewModelSelectModelImageFileTitle");
			dialog.ValidateNames = true;

			if (dialog.ShowDialog().GetValueOrDefault())
			{
				this.setModelImage(dialog.FileName);
			}
		}

		/// <summary>
		/// The default preset changes only when a file is chosen and passes validation.
		/// </summary>
		public void SelectModelPreset()
		{
			bool infoset;
			bool valid;
			String fileName = selectPreset(out infoset, out valid);

			if (valid && infoset)
			{
				this.setModelDefaultPreset(fileName);
			}
		}

		/// <summary>
		/// Stores a validated preset in a slot. An out-of-range index skips the dialog, but CanSave
		/// is still recomputed.
		/// </summary>
		public void SetEEpromPreset(int index)
		{
			if ((index >= 0) && (index < EEPromPresetsCount))
			{
				bool infoSet;
				bool valid;
				String fileName = selectPreset(out infoSet, out valid);

				if (valid && infoSet)
				{
					EEPromPresets[index].PresetFile = fileName;
				}
			}
			setCanSave();
		}

		/// <summary>
		/// The lock flag lives on the slot view model; only the password requirement in setCanSave
		/// has to be re-evaluated here.
		/// </summary>
		public void SetEEpromPresetLock(int index)
		{
			setCanSave();
		}

		/// <summary>
		/// Loads an existing model for editing. Its preset and image folders are copied into a
		/// temporary folder so that onSave's folder wipe and file copies can use them as sources.
		/// </summary>
		public override void SetModelDetails(ModelData model)
		{
			base.SetModelDetails(model);

			m_ModelImageFile = "";

			String tempDir = PowersoftSDK.ArmoniaProMan.Common.Utils.GetTemporaryDirectory();

			m_SelectedModel = model;

			PowersoftSDK.ArmoniaProMan.Common.Utils.DirectoryCopy(SettingsManager.Istance.GetPamPath(false, model.UniqueId, model.DSPType), tempDir, false);
			PowersoftSDK.ArmoniaProMan.Common.Utils.DirectoryCopy(SettingsManager.Istance.GetImagePath(false, model.UniqueId, model.DSPType), tempDir, false);

			// The full path points into the temporary copy; DefaultPreset is set again from the
			// model further down.
			setModelDefaultPreset(Path.Combine(tempDir, model.DefaultPam));

			// A XAML image stored in Resources takes precedence over Source.
			String imageName = model.Image.Source;

			if (!String.IsNullOrWhiteSpace(model.Resources))
				imageName = model.Resources;

			if (imageName != null)
				setModelImage(Path.Combine(tempDir, imageName));

			m_Editing = true;
			this.ProductNameEnabled = false;
			this.ProductName = model.Name;
			NotifyOfPropertyChange(() => ProductName);
			this.Family = model.Family;
			this.SelectedDspType = model.DSPType;
			PowersoftManufacturerCompatibility = model.PowersoftManufacturerCompatibility;
			if (SelectedDspType == DspType.FLEXA)
			{
				DspTypeVisible = false;
				NotifyOfPropertyChange(() => DspTypeVisible);
				// The base FLEXA model is found by ModelId, ignoring case; the DSP type selector
				// is hidden for FLEXA.
				SelectedFlexaModel = FlexaModels.FirstOrDefault(fm => String.Equals(fm.ModelId, model.BasedOn, StringComparison.InvariantCultureIgnoreCase));
			}
			this.Description = model.Description;
			this.SelectedSerie = model.Category;
			if (model.Modules.Count > 0)
				this.SelectedMod1Module = model.Modules[0];

			if (model.Image != null)
			{
				this.ModelImage = imageName;
				this.IsRackable = Convert.ToBoolean(model.Image.IsRackable);
			}
			this.CustomFirmwareFeed = model.CustomFirmwareFeed;
			this.DefaultPreset = model.DefaultPam;


			// Stored presets are placed in slots by position, pointing at their copies in the
			// temporary folder.
			for (int i = 0; i < model.EEPromPresetsList.Count(); i++)
			{
				if ((model.EEPromPresetsList[i] != null) && (!String.IsNullOrEmpty(model.EEPromPresetsList[i].PresetName)))
				{
					EEPromPresets[i].PresetFile = Path.Combine(tempDir, model.EEPromPresetsList[i].PresetName);
					EEPromPresets[i].IsLocked = model.EEPromPresetsList[i].IsLocked;
				}
			}
			LockingPassword = "";
			if (!String.IsNullOrEmpty(model.LockingPassword))
				LockingPassword = model.LockingPassword;

			// Module 2 is assigned after module 1 and the slots.
			if (model.Modules.Count > 1)
				this.SelectedMod2Module = model.Modules[1];

			NotifyOfPropertyChange(() => SelectedDspType);
			NotifyOfPropertyChange(() => Family);
			NotifyOfPropertyChange(() => SelectedSerie);
			NotifyOfPropertyChange(() => SelectedMod1Module);
			NotifyOfPropertyChange(() => SelectedMod2Module);
			NotifyOfPropertyChange(() => Description);
			NotifyOfPropertyChange(() => DefaultPreset);
			NotifyOfPropertyChange(() => ModelImage);
			NotifyOfPropertyChange(() => LockingPassword);

			NotifyOfPropertyChange(() => SelectedFlexaModel);
			NotifyOfPropertyChange(() => IsRackable);
			NotifyOfPropertyChange(() => CustomFirmwareFeed);

			// CanSave is computed once all loaded values are in place.
			setCanSave();
		}

		/// <summary>
		/// Description is one of the fields setCanSave requires.
		/// </summary>
		public override void OnDescriptionChanged()
		{
			base.OnDescriptionChanged();
			setCanSave();
		}

		/// <summary>
		/// Product name is one of the fields setCanSave requires.
		/// </summary>
		public override void OnProductNameChanged()
		{
			base.OnProductNameChanged();
			setCanSave();
		}

		/// <summary>
		/// The serie is one of the fields setCanSave requires.
		/// </summary>
		public override void OnSelectedSerieChanged()
		{
			base.OnSelectedSerieChanged();
			setCanSave();
		}
	}
}
