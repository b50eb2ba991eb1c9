/*
 * Holds one preset file path for display. PresetName is derived from it, so the PresetFile setter
 * raises change notifications for both, and PresetFile itself is excluded from XML serialization.
 */
using System;
using System.Xml.Serialization;
using PowersoftSDK.MVVM.Windows;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels.PresetViewModel
{
    [Serializable]
    public class PresetViewModel : LocalizableChild
    {
        private string m_PresetFile;

        public string PresetName
        {
            get
            {
                // Returns the last path segment, so a null PresetFile gives null.
                return System.IO.Path.GetFileName(PresetFile);
            }
        }

        [XmlIgnore]
        public string PresetFile
        {
            get { return m_PresetFile; }
            set { m_PresetFile = value;
                NotifyOfPropertyChange(() => PresetFile);
                NotifyOfPropertyChange(() => PresetName);
            }
        }

        public bool IsLocked { get; set; }

    }
}
