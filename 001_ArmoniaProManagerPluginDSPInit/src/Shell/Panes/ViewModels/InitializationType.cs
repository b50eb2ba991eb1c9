/*
 * Lets the user choose between Powersoft-model and custom-model initialization, records that
 * choice in the session and advances the root wizard. GetNextMoveWizardPane picks the next pane
 * from the selected device's DSP type. On activation the pane refreshes its enable flags and sends
 * the user back when a TTM, Mezzo or LIS200 device has no matching custom model. When the remote
 * controller is enabled, it then makes the choice automatically. A WorkspaceChanged subscription
 * on the OEM login manager keeps CanLoadCustomModel current.
 */
using ArmoniaProManager.Plugin.DSPInit.Context;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Entities;
using PowersoftSDK.Globalization;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.UI.ViewModels.WizardShell;
using PowersoftSDK.UI.WizardShell;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ArmoniaProManager.Plugin.DSPInit.Localization;
using PowersoftSDK;
using Caliburn.Micro;

namespace ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels
{
    public class InitializationType : WizardShellPane, INotifyPropertyChanged
    {
        /// <summary>
        /// PowersoftModel() and CustomModel() write this field directly, so they raise no
        /// PowersoftModels change notification.
        /// </summary>
        private bool m_PowersoftModel;
        private readonly IAudioPluginHost m_Host;

        public bool PowersoftModels
        {
            get { return m_PowersoftModel; }
            set
            {
                m_PowersoftModel = value; this.NotifyOfPropertyChange(() => PowersoftModels);
            }
        }


        public InitializationType(WizardShellPane origin, IAudioPluginHost host) : base(new Guid("{05BAD2E1-DF30-4549-A132-75B2B2DE3A24}"))
        {
            // A null host is rejected with a localized InvalidOperationException.
            if (host == null)
            {
                throw new InvalidOperationException(LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, "OEM_Error_InvalidApplicationHost"));
            }

            m_Host = host;

            base.Origin = origin;

            // Removing the handler before adding it keeps it attached only once for this instance.
            IoC.Get<PowersoftSDK.WebSDK.OEM.Interfaces.IOemLoginManager>().WorkspaceChanged -= InitializationType_OnWorkspaceChanged;
            IoC.Get<PowersoftSDK.WebSDK.OEM.Interfaces.IOemLoginManager>().WorkspaceChanged += InitializationType_OnWorkspaceChanged;
        }

        /// <summary>
        /// Sets both the local flag and the session flag, then advances. This method is used both
        /// by the user's choice and by the automatic path in OnActivate.
        /// </summary>
        public void PowersoftModel()
        {
            m_PowersoftModel = true;
            DSPInitContext.Instance.Session.PowersoftModel = true;
            ((RootShell.RootShellPaneViewModel)base.Root).MoveNext();
        }

        public void CustomModel()
        {
            m_PowersoftModel = false;
            DSPInitContext.Instance.Session.PowersoftModel = false;
            ((RootShell.RootShellPaneViewModel)base.Root).MoveNext();
        }

        /// <summary>
        /// The checks run in order: LOTO, then TTM, then Mezzo or LIS200. Any other DSP type gets
        /// the generic selection pane, filled from the session with NModules fixed at 1. For
        /// example, a TTM device gets InitializationSelectionTTM.
        /// </summary>
        public override IWizardShellPane GetNextMoveWizardPane()
        {
            if (DSPInitContext.Instance.Session.SelectedDevice.DspType == DspType.LOTO)
            {
                return new InitializationSelectionLoto(this, m_Host);
            }

            if (DSPInitContext.Instance.Session.SelectedDevice.DspType == DspType.TTM)
            {
                return new InitializationSelectionTTM(this, m_Host);
            }

            if (DSPInitContext.Instance.Session.SelectedDevice.DspType == DspType.Mezzo || DSPInitContext.Instance.Session.SelectedDevice.DspType == DspType.LIS200)
            {
                return new InitializationSelectionCustomModelOnly(this, m_Host);
            }

            return new InitializationSelection(this, m_Host)
            {
                DspType = DSPInitContext.Instance.Session.SelectedDevice.DspType,
                PowersoftModels = DSPInitContext.Instance.Session.PowersoftModel,
                SelectedDevice = DSPInitContext.Instance.Session.SelectedDevice,
                NModules = 1
            };
        }

        public bool IsPowersoftModelEnabled
        {
            get
            {
                // Powersoft models are disabled for TTM, Mezzo and LIS200, the types that
                // OnActivate requires to have a custom model.
                return DSPInitContext.Instance.Session.SelectedDevice.DspType != DspType.TTM && 
                    DSPInitContext.Instance.Session.SelectedDevice.DspType != DspType.Mezzo && DSPInitContext.Instance.Session.SelectedDevice.DspType != DspType.LIS200;
            }
        }



        public bool IsCustomModelEnabled
        {
            get
            {
                var selectedDevice = DSPInitContext.Instance.Session.SelectedDevice;
                // TTM needs a custom TTM model based on the device's model id. LOTO needs a custom
                // LOTO model whose IsBasic equals !IsDante, so a Dante device matches only
                // non-basic models. Every other type needs any custom model of the same DSP type.
                if(selectedDevice.DspType == DspType.TTM)
                {
                    return ((RootShell.RootShellPaneViewModel)m_Root).KnownModels.OfType<PowersoftSDK.ArmoniaProMan.Common.Model.TTMModelData>().Any(p => p.DSPType == selectedDevice.DspType &&
p.IsCustom && p.BasedOn == DSPInitContext.Instance.Session.SelectedDevice.ModelId);
                }

                if (selectedDevice.DspType == DspType.LOTO)
                {
                    return ((RootShell.RootShellPaneViewModel)m_Root).KnownModels.OfType<PowersoftSDK.ArmoniaProMan.Common.Model.LotoModelData>().Any(p => p.DSPType == selectedDevice.DspType && p.IsCustom && p.IsBasic == !selectedDevice.IsDante );
                }

                return ((RootShell.RootShellPaneViewModel)m_Root).KnownModels.Any(p => p.DSPType == selectedDevice.DspType && p.IsCustom);
            }
        }

        private void InitializationType_OnWorkspaceChanged(object sender, PowersoftSDK.WebSDK.OEM.Models.CompaniesAggregations.BusinessCompanyUserRole e)
        {
            // Only CanLoadCustomModel depends on the workspace, so only it is refreshed.
            this.NotifyOfPropertyChange(() => this.CanLoadCustomModel);
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            this.NotifyOfPropertyChange(() => this.IsPowersoftModelEnabled);
            this.NotifyOfPropertyChange(() => this.IsCustomModelEnabled);

            var selectedDevice = DSPInitContext.Instance.Session.SelectedDevice;

            // Because && binds tighter than ||, this is three alternatives: a TTM, Mezzo or LIS200
            // device with no custom model based on its model id. Only the LIS200 test searches all
            // known models rather than a typed subset.
            if (selectedDevice.DspType == DspType.TTM &&
                !((RootShell.RootShellPaneViewModel)m_Root).KnownModels.OfType<PowersoftSDK.ArmoniaProMan.Common.Model.TTMModelData>().Any(p => p.DSPType == selectedDevice.DspType &&
p.IsCustom && p.BasedOn == DSPInitContext.Instance.Session.SelectedDevice.ModelId) ||
                (selectedDevice.DspType== DspType.Mezzo &&
!((RootShell.RootShellPaneViewModel)m_Root).KnownModels.OfType<PowersoftSDK.ArmoniaProMan.Common.Model.MezzoModelData>().Any(p => p.DSPType == selectedDevice.DspType &&
p.IsCustom && p.BasedOn == DSPInitContext.Instance.Session.SelectedDevice.ModelId)) ||
(selectedDevice.DspType == DspType.LIS200 &&
!((RootShell.RootShellPaneViewModel)m_Root).KnownModels.Any(p => p.DSPType == selectedDevice.DspType &&
p.IsCustom && p.BasedOn == DSPInitContext.Instance.Session.SelectedDevice.ModelId)))
            {
                // Closing the box moves the wizard back a step.
                IoC.Get<IWindowManagerEx>().ShowMessageBox(this, "Create a Custom Model to proceed", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, box => { ((RootShell.RootShellPaneViewModel)m_Root).MoveBack(); });

                return;
            }

            // Without the remote controller the user chooses manually.
            if (!RemoteControllerContext.Istance.Enable)
            {
                return;
            }

            // An OEM remote controller goes to custom models when they are enabled and a workspace
            // exists. Every other enabled case falls through to Powersoft models.
            if (RemoteControllerContext.Istance.OEM && IsCustomModelEnabled
                && this.CanLoadCustomModel)
            {
                CustomModel();
                return;
            }

            PowersoftModel();
        }

        public bool CanLoadCustomModel
        {
            get
            {
                // Returns true exactly when the login manager has a current workspace.
                if (IoC.Get<PowersoftSDK.WebSDK.OEM.Interfaces.IOemLoginManager>().CurrentWorkspace != null)
                {
                    var userId = IoC.Get<PowersoftSDK.WebSDK.OEM.Interfaces.IOemLoginManager>().CurrentWorkspace.CompanyUserRole.UserId;

                    return true;
                }

                return false;
            }
        }


    }
}
