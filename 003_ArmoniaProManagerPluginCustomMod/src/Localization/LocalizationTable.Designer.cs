namespace ArmoniaProManager.Plugin.CustomModelBuilder.Localization {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalizationTable {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizationTable() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ArmoniaProManager.Plugin.CustomModelBuilder.Localization.LocalizationTable", typeof(LocalizationTable).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AES3Input {
            get {
                return ResourceManager.GetString("AES3Input", resourceCulture);
            }
        }
        
        internal static string AllowUserPreset {
            get {
                return ResourceManager.GetString("AllowUserPreset", resourceCulture);
            }
        }
        
        internal static string AllowUserPresetTTMTTM {
            get {
                return ResourceManager.GetString("AllowUserPresetTTMTTM", resourceCulture);
            }
        }
        
        internal static string AnalogInputCount {
            get {
                return ResourceManager.GetString("AnalogInputCount", resourceCulture);
            }
        }
        
        internal static string BankMode {
            get {
                return ResourceManager.GetString("BankMode", resourceCulture);
            }
        }
        
        internal static string CloudPublish {
            get {
                return ResourceManager.GetString("CloudPublish", resourceCulture);
            }
        }
        
        internal static string Color {
            get {
                return ResourceManager.GetString("Color", resourceCulture);
            }
        }
        
        internal static string ColorPalette {
            get {
                return ResourceManager.GetString("ColorPalette", resourceCulture);
            }
        }
        
        internal static string CurrentPresetListRevision {
            get {
                return ResourceManager.GetString("CurrentPresetListRevision", resourceCulture);
            }
        }
        
        internal static string Disable {
            get {
                return ResourceManager.GetString("Disable", resourceCulture);
            }
        }
        
        internal static string Display {
            get {
                return ResourceManager.GetString("Display", resourceCulture);
            }
        }
        
        internal static string DisplayColorPaletteInfoLabel {
            get {
                return ResourceManager.GetString("DisplayColorPaletteInfoLabel", resourceCulture);
            }
        }
        
        internal static string DisplayFirmwareImageFileFilter {
            get {
                return ResourceManager.GetString("DisplayFirmwareImageFileFilter", resourceCulture);
            }
        }
        
        internal static string DisplaySplashLoadInfoLabel {
            get {
                return ResourceManager.GetString("DisplaySplashLoadInfoLabel", resourceCulture);
            }
        }
        
        internal static string DSPChoiceInfoLabel {
            get {
                return ResourceManager.GetString("DSPChoiceInfoLabel", resourceCulture);
            }
        }
        
        internal static string DSPTypeLabel {
            get {
                return ResourceManager.GetString("DSPTypeLabel", resourceCulture);
            }
        }
        
        internal static string Enable {
            get {
                return ResourceManager.GetString("Enable", resourceCulture);
            }
        }
        
        internal static string EnergySave {
            get {
                return ResourceManager.GetString("EnergySave", resourceCulture);
            }
        }
        
        internal static string EnergySaveMode {
            get {
                return ResourceManager.GetString("EnergySaveMode", resourceCulture);
            }
        }
        
        internal static string EnergySaveModeInfoLabel {
            get {
                return ResourceManager.GetString("EnergySaveModeInfoLabel", resourceCulture);
            }
        }
        
        internal static string Error_Caption {
            get {
                return ResourceManager.GetString("Error_Caption", resourceCulture);
            }
        }
        
        internal static string Error_InvalidApplicationHost {
            get {
                return ResourceManager.GetString("Error_InvalidApplicationHost", resourceCulture);
            }
        }
        
        internal static string ExternalRGBLed {
            get {
                return ResourceManager.GetString("ExternalRGBLed", resourceCulture);
            }
        }
        
        internal static string ExternalVolumePOTs {
            get {
                return ResourceManager.GetString("ExternalVolumePOTs", resourceCulture);
            }
        }
        
        internal static string ExtPOTsInfoLabel {
            get {
                return ResourceManager.GetString("ExtPOTsInfoLabel", resourceCulture);
            }
        }
        
        internal static string ExtRGBLedInfoLabel {
            get {
                return ResourceManager.GetString("ExtRGBLedInfoLabel", resourceCulture);
            }
        }
        
        internal static string FlexaModelsLabel {
            get {
                return ResourceManager.GetString("FlexaModelsLabel", resourceCulture);
            }
        }
        
        internal static string Gain {
            get {
                return ResourceManager.GetString("Gain", resourceCulture);
            }
        }
        
        internal static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        internal static string IncrementRevision {
            get {
                return ResourceManager.GetString("IncrementRevision", resourceCulture);
            }
        }
        
        internal static string IncrementRevisionInfoLabel {
            get {
                return ResourceManager.GetString("IncrementRevisionInfoLabel", resourceCulture);
            }
        }
        
        internal static string InputClip {
            get {
                return ResourceManager.GetString("InputClip", resourceCulture);
            }
        }
        
        internal static string LedAndPushButton {
            get {
                return ResourceManager.GetString("LedAndPushButton", resourceCulture);
            }
        }
        
        internal static string ListMode {
            get {
                return ResourceManager.GetString("ListMode", resourceCulture);
            }
        }
        
        internal static string LoadSpeakerPresetLibrary {
            get {
                return ResourceManager.GetString("LoadSpeakerPresetLibrary", resourceCulture);
            }
        }
        
        internal static string LoadSpkPresetLibTTM {
            get {
                return ResourceManager.GetString("LoadSpkPresetLibTTM", resourceCulture);
            }
        }
        
        internal static string MatchingBlinking {
            get {
                return ResourceManager.GetString("MatchingBlinking", resourceCulture);
            }
        }
        
        internal static string Memory {
            get {
                return ResourceManager.GetString("Memory", resourceCulture);
            }
        }
        
        internal static string MemoryBankInfoLabel {
            get {
                return ResourceManager.GetString("MemoryBankInfoLabel", resourceCulture);
            }
        }
        
        internal static string MemoryBanksColor {
            get {
                return ResourceManager.GetString("MemoryBanksColor", resourceCulture);
            }
        }
        
        internal static string MemoryColorInfoLabel {
            get {
                return ResourceManager.GetString("MemoryColorInfoLabel", resourceCulture);
            }
        }
        
        internal static string MemoryNavigation {
            get {
                return ResourceManager.GetString("MemoryNavigation", resourceCulture);
            }
        }
        
        internal static string MemoryNavigationInfoLabel {
            get {
                return ResourceManager.GetString("MemoryNavigationInfoLabel", resourceCulture);
            }
        }
        
        internal static string Misc {
            get {
                return ResourceManager.GetString("Misc", resourceCulture);
            }
        }
        
        internal static string Mode {
            get {
                return ResourceManager.GetString("Mode", resourceCulture);
            }
        }
        
        internal static string ModelListBackButtonLabelDescription {
            get {
                return ResourceManager.GetString("ModelListBackButtonLabelDescription", resourceCulture);
            }
        }
        
        internal static string ModelListDeleteSelectedButtonLabel {
            get {
                return ResourceManager.GetString("ModelListDeleteSelectedButtonLabel", resourceCulture);
            }
        }
        
        internal static string ModelListDeleteSelectedButtonLabelDescription {
            get {
                return ResourceManager.GetString("ModelListDeleteSelectedButtonLabelDescription", resourceCulture);
            }
        }
        
        internal static string ModelListExportButtonLabel {
            get {
                return ResourceManager.GetString("ModelListExportButtonLabel", resourceCulture);
            }
        }
        
        internal static string ModelListExportButtonLabelDescription {
            get {
                return ResourceManager.GetString("ModelListExportButtonLabelDescription", resourceCulture);
            }
        }
        
        internal static string ModelListHomeButtonLabel {
            get {
                return ResourceManager.GetString("ModelListHomeButtonLabel", resourceCulture);
            }
        }
        
        internal static string ModelListImportSpeakerPresetPopupTitle {
            get {
                return ResourceManager.GetString("ModelListImportSpeakerPresetPopupTitle", resourceCulture);
            }
        }
        
        internal static string ModelListManufacturerHeaderLabel {
            get {
                return ResourceManager.GetString("ModelListManufacturerHeaderLabel", resourceCulture);
            }
        }
        
        internal static string ModelListModelDSPTypeHeaderLabel {
            get {
                return ResourceManager.GetString("ModelListModelDSPTypeHeaderLabel", resourceCulture);
            }
        }
        
        internal static string ModelListModelExportError__Format {
            get {
                return ResourceManager.GetString("ModelListModelExportError__Format", resourceCulture);
            }
        }
        
        internal static string ModelListModelExportErrorTitle {
            get {
                return ResourceManager.GetString("ModelListModelExportErrorTitle", resourceCulture);
            }
        }
        
        internal static string ModelListModelIdHeaderLabel {
            get {
                return ResourceManager.GetString("ModelListModelIdHeaderLabel", resourceCulture);
            }
        }
        
        internal static string ModelListModelLastModifiedDateHeaderLabel {
            get {
                return ResourceManager.GetString("ModelListModelLastModifiedDateHeaderLabel", resourceCulture);
            }
        }
        
        internal static string ModelListModelSerieHeaderLabel {
            get {
                return ResourceManager.GetString("ModelListModelSerieHeaderLabel", resourceCulture);
            }
        }
        
        internal static string ModelListNewModelButtonLabel {
            get {
                return ResourceManager.GetString("ModelListNewModelButtonLabel", resourceCulture);
            }
        }
        
        internal static string ModelListNewModelButtonLabelDescription {
            get {
                return ResourceManager.GetString("ModelListNewModelButtonLabelDescription", resourceCulture);
            }
        }
        
        internal static string ModelListSelectExportFileFilter {
            get {
                return ResourceManager.GetString("ModelListSelectExportFileFilter", resourceCulture);
            }
        }
        
        internal static string ModelListSelectExportFileTitle {
            get {
                return ResourceManager.GetString("ModelListSelectExportFileTitle", resourceCulture);
            }
        }
        
        internal static string ModelListUnpublishPluginBeforeDeleteButtonLabelDescription {
            get {
                return ResourceManager.GetString("ModelListUnpublishPluginBeforeDeleteButtonLabelDescription", resourceCulture);
            }
        }
        
        internal static string Mute {
            get {
                return ResourceManager.GetString("Mute", resourceCulture);
            }
        }
        
        internal static string NewModelAmpModuleLabel {
            get {
                return ResourceManager.GetString("NewModelAmpModuleLabel", resourceCulture);
            }
        }
        
        internal static string NewModelAmpModuleLabelDescription {
            get {
                return ResourceManager.GetString("NewModelAmpModuleLabelDescription", resourceCulture);
            }
        }
        
        internal static string NewModelBasedOnLabel {
            get {
                return ResourceManager.GetString("NewModelBasedOnLabel", resourceCulture);
            }
        }
        
        internal static string NewModelBasedOnLabelDescription {
            get {
                return ResourceManager.GetString("NewModelBasedOnLabelDescription", resourceCulture);
            }
        }
        
        internal static string NewModelClearLabel {
            get {
                return ResourceManager.GetString("NewModelClearLabel", resourceCulture);
            }
        }
        
        internal static string NewModelClearLabelDescription {
            get {
                return ResourceManager.GetString("NewModelClearLabelDescription", resourceCulture);
            }
        }
        
        internal static string NewModelDefaultPresetLabel {
            get {
                return ResourceManager.GetString("NewModelDefaultPresetLabel", resourceCulture);
            }
        }
        
        internal static string NewModelDefaultPresetLabelDescription {
            get {
                return ResourceManager.GetString("NewModelDefaultPresetLabelDescription", resourceCulture);
            }
        }
        
        internal static string NewModelDescriptionLabel {
            get {
                return ResourceManager.GetString("NewModelDescriptionLabel", resourceCulture);
            }
        }
        
        internal static string NewModelDescriptionLabelDescription {
            get {
                return ResourceManager.GetString("NewModelDescriptionLabelDescription", resourceCulture);
            }
        }
        
        internal static string NewModelFamilyLabel {
            get {
                return ResourceManager.GetString("NewModelFamilyLabel", resourceCulture);
            }
        }
        
        internal static string NewModelFamilyLabelDescription {
            get {
                return ResourceManager.GetString("NewModelFamilyLabelDescription", resourceCulture);
            }
        }
        
        internal static string NewModelFamilyLabelDescriptionMezzo {
            get {
                return ResourceManager.GetString("NewModelFamilyLabelDescriptionMezzo", resourceCulture);
            }
        }
        
        internal static string NewModelFamilyLabelDescriptionTTM {
            get {
                return ResourceManager.GetString("NewModelFamilyLabelDescriptionTTM", resourceCulture);
            }
        }
        
        internal static string NewModelHomeLabel {
            get {
                return ResourceManager.GetString("NewModelHomeLabel", resourceCulture);
            }
        }
        
        internal static string NewModelHomeLabelDescription {
            get {
                return ResourceManager.GetString("NewModelHomeLabelDescription", resourceCulture);
            }
        }
        
        internal static string NewModelInformationLabel {
            get {
                return ResourceManager.GetString("NewModelInformationLabel", resourceCulture);
            }
        }
        
        internal static string NewModelManufacturerLabel {
            get {
                return ResourceManager.GetString("NewModelManufacturerLabel", resourceCulture);
            }
        }
        
        internal static string NewModelManufacturerLabelDescription {
            get {
                return ResourceManager.GetString("NewModelManufacturerLabelDescription", resourceCulture);
            }
        }
        
        internal static string NewModelModelIDLabel {
            get {
                return ResourceManager.GetString("NewModelModelIDLabel", resourceCulture);
            }
        }
        
        internal static string NewModelModelIDLabelDescription {
            get {
                return ResourceManager.GetString("NewModelModelIDLabelDescription", resourceCulture);
            }
        }
        
        internal static string NewModelModelImageLabel {
            get {
                return ResourceManager.GetString("NewModelModelImageLabel", resourceCulture);
            }
        }
        
        internal static string NewModelModelImageLabelDescription {
            get {
                return ResourceManager.GetString("NewModelModelImageLabelDescription", resourceCulture);
            }
        }
        
        internal static string NewModelModelListLabel {
            get {
                return ResourceManager.GetString("NewModelModelListLabel", resourceCulture);
            }
        }
        
        internal static string NewModelModelListLabelDescription {
            get {
                return ResourceManager.GetString("NewModelModelListLabelDescription", resourceCulture);
            }
        }
        
        internal static string NewModelProductNameLabel {
            get {
                return ResourceManager.GetString("NewModelProductNameLabel", resourceCulture);
            }
        }
        
        internal static string NewModelProductNameLabelDescription {
            get {
                return ResourceManager.GetString("NewModelProductNameLabelDescription", resourceCulture);
            }
        }
        
        internal static string NewModelSaveLabel {
            get {
                return ResourceManager.GetString("NewModelSaveLabel", resourceCulture);
            }
        }
        
        internal static string NewModelSaveLabelDescription {
            get {
                return ResourceManager.GetString("NewModelSaveLabelDescription", resourceCulture);
            }
        }
        
        internal static string NewModelSelectDefaultPamFileFilter {
            get {
                return ResourceManager.GetString("NewModelSelectDefaultPamFileFilter", resourceCulture);
            }
        }
        
        internal static string NewModelSelectDefaultPamFileTitle {
            get {
                return ResourceManager.GetString("NewModelSelectDefaultPamFileTitle", resourceCulture);
            }
        }
        
        internal static string NewModelSelectModelImageFileFilter {
            get {
                return ResourceManager.GetString("NewModelSelectModelImageFileFilter", resourceCulture);
            }
        }
        
        internal static string NewModelSelectModelImageFileFilterXAML {
            get {
                return ResourceManager.GetString("NewModelSelectModelImageFileFilterXAML", resourceCulture);
            }
        }
        
        internal static string NewModelSelectModelImageFileTitle {
            get {
                return ResourceManager.GetString("NewModelSelectModelImageFileTitle", resourceCulture);
            }
        }
        
        internal static string NewModelSeriesNameLabel {
            get {
                return ResourceManager.GetString("NewModelSeriesNameLabel", resourceCulture);
            }
        }
        
        internal static string NewModelSeriesNameLabelDescription {
            get {
                return ResourceManager.GetString("NewModelSeriesNameLabelDescription", resourceCulture);
            }
        }
        
        internal static string NewModelSettingsLabel {
            get {
                return ResourceManager.GetString("NewModelSettingsLabel", resourceCulture);
            }
        }
        
        internal static string OnNormalOperation {
            get {
                return ResourceManager.GetString("OnNormalOperation", resourceCulture);
            }
        }
        
        internal static string OUTConfig {
            get {
                return ResourceManager.GetString("OUTConfig", resourceCulture);
            }
        }
        
        internal static string Output {
            get {
                return ResourceManager.GetString("Output", resourceCulture);
            }
        }
        
        internal static string OutputClip {
            get {
                return ResourceManager.GetString("OutputClip", resourceCulture);
            }
        }
        
        internal static string OutputLimit {
            get {
                return ResourceManager.GetString("OutputLimit", resourceCulture);
            }
        }
        
        internal static string PresetManagerID {
            get {
                return ResourceManager.GetString("PresetManagerID", resourceCulture);
            }
        }
        
        internal static string Preview {
            get {
                return ResourceManager.GetString("Preview", resourceCulture);
            }
        }
        
        internal static string PrivatePublish {
            get {
                return ResourceManager.GetString("PrivatePublish", resourceCulture);
            }
        }
        
        internal static string ProductDescriptionInfoLabel {
            get {
                return ResourceManager.GetString("ProductDescriptionInfoLabel", resourceCulture);
            }
        }
        
        internal static string ProductDescriptionInfoLabelMezzo {
            get {
                return ResourceManager.GetString("ProductDescriptionInfoLabelMezzo", resourceCulture);
            }
        }
        
        internal static string ProductDescriptionInfoLabelTTM {
            get {
                return ResourceManager.GetString("ProductDescriptionInfoLabelTTM", resourceCulture);
            }
        }
        
        internal static string ProductDisplayInfoLabel {
            get {
                return ResourceManager.GetString("ProductDisplayInfoLabel", resourceCulture);
            }
        }
        
        internal static string ProductFamilyInfoLabel {
            get {
                return ResourceManager.GetString("ProductFamilyInfoLabel", resourceCulture);
            }
        }
        
        internal static string ProductFamilyInfoLabelMezzo {
            get {
                return ResourceManager.GetString("ProductFamilyInfoLabelMezzo", resourceCulture);
            }
        }
        
        internal static string ProductFamilyInfoLabelTTM {
            get {
                return ResourceManager.GetString("ProductFamilyInfoLabelTTM", resourceCulture);
            }
        }
        
        internal static string ProductImageLoadboxInfoLabel {
            get {
                return ResourceManager.GetString("ProductImageLoadboxInfoLabel", resourceCulture);
            }
        }
        
        internal static string ProductImageLoadboxInfoLabelMezzo {
            get {
                return ResourceManager.GetString("ProductImageLoadboxInfoLabelMezzo", resourceCulture);
            }
        }
        
        internal static string ProductImageLoadboxInfoLabelTTM {
            get {
                return ResourceManager.GetString("ProductImageLoadboxInfoLabelTTM", resourceCulture);
            }
        }
        
        internal static string ProductImagePreviewInfoLabel {
            get {
                return ResourceManager.GetString("ProductImagePreviewInfoLabel", resourceCulture);
            }
        }
        
        internal static string ProductImageResizeInfoLabel {
            get {
                return ResourceManager.GetString("ProductImageResizeInfoLabel", resourceCulture);
            }
        }
        
        internal static string ProductImageResizeInfoLabelMezzo {
            get {
                return ResourceManager.GetString("ProductImageResizeInfoLabelMezzo", resourceCulture);
            }
        }
        
        internal static string ProductImageResizeInfoLabelTTM {
            get {
                return ResourceManager.GetString("ProductImageResizeInfoLabelTTM", resourceCulture);
            }
        }
        
        internal static string ProductLEDInfoLabel {
            get {
                return ResourceManager.GetString("ProductLEDInfoLabel", resourceCulture);
            }
        }
        
        internal static string ProductNameInfoLabel {
            get {
                return ResourceManager.GetString("ProductNameInfoLabel", resourceCulture);
            }
        }
        
        internal static string ProductNameInfoLabelMezzo {
            get {
                return ResourceManager.GetString("ProductNameInfoLabelMezzo", resourceCulture);
            }
        }
        
        internal static string ProductNameInfoLabelTTM {
            get {
                return ResourceManager.GetString("ProductNameInfoLabelTTM", resourceCulture);
            }
        }
        
        internal static string ReserveLastBankForSnapshot {
            get {
                return ResourceManager.GetString("ReserveLastBankForSnapshot", resourceCulture);
            }
        }
        
        internal static string ReserveLastBankInfoLabel {
            get {
                return ResourceManager.GetString("ReserveLastBankInfoLabel", resourceCulture);
            }
        }
        
        internal static string ResizeTo {
            get {
                return ResourceManager.GetString("ResizeTo", resourceCulture);
            }
        }
        
        internal static string SaveInfoLabel {
            get {
                return ResourceManager.GetString("SaveInfoLabel", resourceCulture);
            }
        }
        
        internal static string SDPWS {
            get {
                return ResourceManager.GetString("SDPWS", resourceCulture);
            }
        }
        
        internal static string SelectMemoryBanks {
            get {
                return ResourceManager.GetString("SelectMemoryBanks", resourceCulture);
            }
        }
        
        internal static string SelectSteps_Description {
            get {
                return ResourceManager.GetString("SelectSteps_Description", resourceCulture);
            }
        }
        
        internal static string SelectSteps_DisplayName {
            get {
                return ResourceManager.GetString("SelectSteps_DisplayName", resourceCulture);
            }
        }
        
        internal static string SelectSteps_ParentMessage {
            get {
                return ResourceManager.GetString("SelectSteps_ParentMessage", resourceCulture);
            }
        }
        
        internal static string SizePXWidthXHeight {
            get {
                return ResourceManager.GetString("SizePXWidthXHeight", resourceCulture);
            }
        }
        
        internal static string SpareButton {
            get {
                return ResourceManager.GetString("SpareButton", resourceCulture);
            }
        }
        
        internal static string SpareButtonInfoLabel {
            get {
                return ResourceManager.GetString("SpareButtonInfoLabel", resourceCulture);
            }
        }
        
        internal static string Speaker {
            get {
                return ResourceManager.GetString("Speaker", resourceCulture);
            }
        }
        
        internal static string SplashConstraints {
            get {
                return ResourceManager.GetString("SplashConstraints", resourceCulture);
            }
        }
        
        internal static string StartupSplash {
            get {
                return ResourceManager.GetString("StartupSplash", resourceCulture);
            }
        }
        
        internal static string TestSysMode {
            get {
                return ResourceManager.GetString("TestSysMode", resourceCulture);
            }
        }
        
        internal static string TestSysModeInfoLabel {
            get {
                return ResourceManager.GetString("TestSysModeInfoLabel", resourceCulture);
            }
        }
        
        internal static string TTMDisplayFirmwareImageFileFilter {
            get {
                return ResourceManager.GetString("TTMDisplayFirmwareImageFileFilter", resourceCulture);
            }
        }
        
        internal static string TTMSplashConstraints {
            get {
                return ResourceManager.GetString("TTMSplashConstraints", resourceCulture);
            }
        }
        
        internal static string UserInteraction {
            get {
                return ResourceManager.GetString("UserInteraction", resourceCulture);
            }
        }
        
        internal static string Way {
            get {
                return ResourceManager.GetString("Way", resourceCulture);
            }
        }
        
        internal static string YouCantSaveBecauseOfPresetManagerID {
            get {
                return ResourceManager.GetString("YouCantSaveBecauseOfPresetManagerID", resourceCulture);
            }
        }
        
        internal static string YourImagesIs {
            get {
                return ResourceManager.GetString("YourImagesIs", resourceCulture);
            }
        }
    }
}
