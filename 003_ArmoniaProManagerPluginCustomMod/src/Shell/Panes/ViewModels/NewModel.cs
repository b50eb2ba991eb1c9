/*
 * Wizard pane that creates or edits a custom model by hosting a child view model chosen from the
 * selected DSP type. Setting SelectedDspType builds a new child: LOTO, TTM or Mezzo each have
 * their own, and every other type gets a generic one. The previous child is unhooked and
 * deactivated, and the new one is hooked and activated. A PropertyChanged handler copies the
 * child's CanSave into this pane's CanSave. Save, Clear and SetModelDetails forward to the current
 * child. Going home or deactivating the pane deletes the child's temporary image folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media;
using ArmoniaProManager.Plugin.CustomModelBuilder.Localization;
using ArmoniaProManager.Plugin.CustomModelBuilder.RootShell;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Entities;
using PowersoftSDK.Globalization;
using PowersoftSDK.UI.ViewModels.WizardShell;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using Caliburn.Micro;
using Image = System.Drawing.Image;

namespace ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels
{
    public class NewModel : WizardShellPane
    {
        #region Variables
        private readonly List<NewModelBaseViewModel> m_specificViewModels;
        protected bool m_canSave;
        protected bool m_canClear;

        private readonly IAudioPluginHost m_host;
        protected DspType m_SelectedDspType;
        protected bool m_dspTypeEnabled;
        /// <summary>
        /// DSP types offered for selection, fixed in the constructor in this order.
        /// </summary>
        private readonly List<DspType> m_dspType;
        /// <summary>
        /// Backing storage for the current child; change it through NewSpecificModel so the handler
        /// is attached and detached in step.
        /// </summary>
        private NewModelBaseViewModel m_newSpecificModel { get; set; }
        #endregion Variables

        public List<DspType> DspTypes
        {
            get { return m_dspType; }
        }

        public NewModelBaseViewModel NewSpecificModel
        {
            get
            {
                return m_newSpecificModel;
            }
            set
            {
                if (m_newSpecificModel == value)
                    return;

                // The handler is detached before deactivation, so CanSave changes from the old
                // child no longer reach this pane.
                if (m_newSpecificModel != null)
                {
                    detachHandlers();
                    m_newSpecificModel.Deactivate(true);
                }

                m_newSpecificModel = value;

                // The handler is attached before activation, so any CanSave change raised while
                // the child activates (its activation runs Clear and evaluateCanSave) is relayed
                // here.
                if (m_newSpecificModel != null)
                {
                    attachHandlers();
                    m_newSpecificModel.Activate();
                }

                NotifyOfPropertyChange(() => NewSpecificModel);
            }
        }

        public DspType SelectedDspType
        {
            get
            {
                return m_SelectedDspType;
            }
            set
            {
                // Picking the same type again returns early and keeps the current child and its
                // entered data.
                if (m_SelectedDspType == value)
                    return;

                m_SelectedDspType = value;
                NotifyOfPropertyChange(() => SelectedDspType);

                // Each change to a different type builds a fresh child, so data entered in the
                // previous child is discarded.
                updateViewModelBySelectedDSPType(m_SelectedDspType);
            }
        }

        public bool DspTypeEnabled
        {
            get
            {
                return m_dspTypeEnabled;
            }
            set
            {
                if (m_dspTypeEnabled == value)
                    return;

                m_dspTypeEnabled = value;
                NotifyOfPropertyChange(() => DspTypeEnabled);
            }
        }

        public bool CanSave
        {
            get
            {
                return m_canSave;
            }
            set
            {
                if (m_canSave == value)
                    return;

                m_canSave = value;
                NotifyOfPropertyChange(() => CanSave);
            }
        }

        public bool CanClear
        {
            get
            {
                return m_canClear;
            }
            set
            {
                if (m_canClear == value)
                    return;

                m_canClear = value;
                NotifyOfPropertyChange(() => CanClear);
            }
        }

        /// <summary>
        /// Read from the current workspace on each access, with nothing cached.
        /// </summary>
        public string Manufacturer
        {
            get
            {
                return IoC.Get<IOemLoginManager>().CurrentWorkspace.CompanyUserRole.BusinessCompany.CompanyName;
            }
        }

        public NewModel(RootShellPaneViewModel root, IAudioPluginHost host)
            : base(new Guid("{686109DB-6ABC-4005-9608-8AA1995EA869}"))
        {
            // The host is required and is passed to every child this pane creates.
            if (host == null)
            {
                throw new InvalidOperationException(LocalizationManager.GetResource<string>(Helper.LocalizationSource, "Error_InvalidApplicationHost"));
            }

            m_Root = root;
            m_host = host;

            m_dspType = new List<DspType> { DspType.LOTO, DspType.TTM, DspType.Mezzo, DspType.FLEXA, DspType.Armonia, DspType.ArmoniaC, DspType.ArmoniaPlus,
                DspType.ArmoniaBridge, DspType.Network8, DspType.Network12, DspType.DspModule };
        }

        /// <summary>
        /// Only CanSave is relayed; the sender is treated as a NewModelBaseViewModel.
        /// </summary>
        private void m_newSpecificModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CanSave")
            {
                CanSave = (sender as NewModelBaseViewModel).CanSave;
            }
        }

        private void attachHandlers()
        {
            m_newSpecificModel.PropertyChanged += new PropertyChangedEventHandler(m_newSpecificModel_PropertyChanged);
        }

        private void detachHandlers()
        {
            // A new delegate for the same method and instance counts as equal, so this removes the
            // one added in attachHandlers.
            m_newSpecificModel.PropertyChanged -= new PropertyChangedEventHandler(m_newSpecificModel_PropertyChanged);
        }

        /// <summary>
        /// Maps the type to a child view model; anything other than LOTO, TTM or Mezzo falls
        /// through to NewModelOther.
        /// </summary>
        private void updateViewModelBySelectedDSPType(DspType type)
        {
            if (type == DspType.LOTO)
            {
                NewSpecificModel = new NewLotoModelViewModel(m_Root as RootShellPaneViewModel, m_host);
            }
            else if (type == DspType.TTM)
            {
                NewSpecificModel = new NewTTMModelViewModel(m_Root as RootShellPaneViewModel, m_host);
            }
            else if (type == DspType.Mezzo)
            {
                NewSpecificModel = new NewMezzoModelViewModel(m_Root as RootShellPaneViewModel, m_host);
            }
            else
            {
                NewSpecificModel = new NewModelOther(m_Root as RootShellPaneViewModel, m_host);
            }

            // Passing the type on runs the child's OnSelectedDspTypeChanged hook.
            NewSpecificModel.SelectedDspType = m_SelectedDspType;
            CanClear = true;
            DspTypeEnabled = true;
            // The pane's CanSave is reset to false whatever the child holds, and becomes true only
            // when the child next raises a CanSave change.
            CanSave = false;
        }

        public void Clear()
        {
            // Does nothing until a DSP type has been chosen and a child exists.
            if(NewSpecificModel == null)
                return;
            NewSpecificModel.Clear();
            NewSpecificModel.SelectedDspType = SelectedDspType;
        }

        /// <summary>
        /// Navigates home first, then removes the child's temporary image folder.
        /// </summary>
        public void Home()
        {
            ((RootShellPaneViewModel)m_Root).MoveHome();
            if (NewSpecificModel != null)
            {
                NewSpecificModel.DeleteTempFolder();
            }
        }

        /// <summary>
        /// Reactivates an existing child, whose own activation clears its fields and editing state,
        /// and then passes the current DSP type to it again.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            if (NewSpecificModel != null)
            {
                NewSpecificModel.Activate();
                NewSpecificModel.SelectedDspType = SelectedDspType;
            }
        }

        protected override void OnDeactivate(bool close)
        {
            // The temporary folder is deleted before the child is deactivated, and the base
            // deactivation runs last.
            if (NewSpecificModel != null)
            {
                NewSpecificModel.DeleteTempFolder();
                NewSpecificModel.Deactivate(false);
            }
            base.OnDeactivate(close);
        }

        public void MoveBack()
        {
            ((RootShellPaneViewModel)m_Root).MoveBack();
        }

        /// <summary>
        /// Calls the child directly, so a DSP type must have been chosen first.
        /// </summary>
        public void Save()
        {
            NewSpecificModel.Save();                       
        }

        /// <summary>
        /// The order matters: setting the type first builds the matching child, or keeps the
        /// current one if the type is unchanged, and then the details are loaded into it and the
        /// type selector is locked.
        /// </summary>
        public void SetModelDetails(ModelData model)
        {
            SelectedDspType = model.DSPType;
            DspTypeEnabled = false;
            NewSpecificModel.SetModelDetails(model);
        }
    }
}
