/*
 * Root wizard pane of the DSP initializer, which drives a chain of child panes and also answers
 * remote initialization requests. Navigation goes through ActivateItem, which deactivates the
 * current pane before activating the next; MoveBack and workspace changes fall back to MoveHome. A
 * remote request flows through ValidateRequest (JSON to InitRequest) and then
 * ProcessRemoteMessage, which locks the UI, creates InitResponse and fills the shared
 * RemoteControllerContext. Any number of UpdateResponse calls follow, then Send raises
 * ProcessRemoteMessageCompleted and, when completed, unlocks the UI and resets the context.
 * UpdateResponse and Send need InitResponse, so they must follow ProcessRemoteMessage.
 */
using ArmoniaProManager.Plugin.DSPInit.Context;
using ArmoniaProManager.Plugin.DSPInit.Model;
using ArmoniaProManager.Plugin.DSPInit.Shell.Panes.ViewModels;
using Caliburn.Micro;
using Newtonsoft.Json;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.ArmoniaProMan.Common.Interfaces;
using PowersoftSDK.ArmoniaProMan.Common.Model;
using PowersoftSDK.ArmoniaProMan.Common.Remote;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.Events;
using PowersoftSDK.Extensions;
using PowersoftSDK.Globalization;
using PowersoftSDK.MVVM.Windows.Extensions;
using PowersoftSDK.UI.Shell;
using PowersoftSDK.UI.ViewModels.WizardShell;
using PowersoftSDK.UI.WizardShell;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using PowersoftSDK.WebSDK.OEM.Models.CompaniesAggregations;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using LogManager = PowersoftSDK.Diagnostics.Logging.LogManager;

namespace ArmoniaProManager.Plugin.DSPInit.RootShell
{
    public class RootShellPaneViewModel :
      RootShellPane, ISupportRemoteControl, ISupportRemoteResponse
    {

        #region members
        private readonly DSPInitPlugin m_plugin;
        private readonly IAudioPluginHost m_host;
        private int m_CurrentPanel;
        private List<WizardShellPane> m_panels;
        private WizardShellPane m_SelectedPanel;
        private IWizardShellPane m_activeItem;
        #endregion

        #region Properties
        private IAudioPluginHost AudioHost
        {
            get
            {
                return m_host;
            }
        }

        public List<WizardShellPane> Panels
        {
            get
            {
                return m_panels;
            }
        }

        public WizardShellPane SelectedPanel
        {
            get
            {
                return m_SelectedPanel;
            }
            set
            {
                m_SelectedPanel = value;

            }
        }
        public List<ModelData> KnownModels { get; set; }

        public BaseResponse InitResponse { get; set; }

        /// <summary>
        /// INIT_DSP is the only request declared as handled.
        /// </summary>
        public IEnumerable<RequestResponseID> RequestsManaged { get { yield return RequestResponseID.INIT_DSP; } }
        #endregion

        [ImportingConstructor]
        public RootShellPaneViewModel(IAudioPluginHost host, DSPInitPlugin plugin)
                    : base(Guid.Parse("75352BBB-6EB2-4E43-BA8A-F22D761B74D0"))
        {

            // Only the host is checked; a null plugin is stored as is.
            if (host == null)
            {
                throw new InvalidOperationException(LocalizationManager.GetResource<string>(Localization.Helper.LocalizationSource, "OEM_Error_InvalidApplicationHost"));
            }

            m_host = host;
            m_plugin = plugin;

            m_CurrentPanel = 0;


            this.SetLocalized(x => x.DisplayName, Localization.Helper.LocalizationSource, "OEM_SelectSteps_DisplayName");
            this.SetLocalized(x => x.Description, Localization.Helper.LocalizationSource, "OEM_SelectSteps_Description");

            // This RemoteEntities pane is the only child added in this class, and OnActivate later
            // activates Childrens[0].
            this.Childrens.Add(new RemoteEntities(this, m_host));

            // Subscribes to the login manager taken from IoC. On any workspace change, whatever
            // role the event carries, the wizard is sent back home.
            IoC.Get<IOemLoginManager>().WorkspaceChanged+= RootShellPaneViewModel_WorkspaceChanged;
        }

        private void RootShellPaneViewModel_WorkspaceChanged(object sender, BusinessCompanyUserRole e)
        {
            this.MoveHome();
            
            

        }

        #region Share things for remote
     

        /// <summary>
        /// Launch the init.
        /// </summary>
        private void initRemoteInitialization(InitRequest request)
        {
            // User input stays disabled until Send runs with completed set to true. The response
            // copies the request's Tag so the reply can be matched to its request.
            IoC.Get<IShell>().DisableUserInteraction = true;
            this.InitResponse = new BaseResponse()
            {
                Tag = request.Tag,
                ID = RequestResponseID.INIT_DSP_RESPONSE
            };

            //set our context
            RemoteControllerContext.Istance.Enable = true;
            // These values go into the shared RemoteControllerContext singleton, which Send resets
            // on completion.
            RemoteControllerContext.Istance.MacAddresses = request.MacAddresses;
            RemoteControllerContext.Istance.Device = request.Device;
            RemoteControllerContext.Istance.OEM = request.OEM;
            RemoteControllerContext.Istance.SettingsFile = request.SettingsFile;
            RemoteControllerContext.Istance.Serial = request.Serial;
        }
        #endregion
        #region   ViewModelsBase Members
        protected override void OnActivate()
        {
            base.OnActivate();
            var shell = IoC.Get<PowersoftSDK.UI.ViewModels.Shell.Shell>();
            // The settings path is ensured before known models are loaded from settings.
            SettingsManager.Istance.EnsureSettingsPath();

            KnownModels = SettingsManager.Istance.GetKnownModels(loadModels: true);


            this.ActivateItem(this.Childrens[0]);
        }
        #endregion
        #region IWizardProVMBase
        /// <summary>
        /// Deactivate(false) leaves the previous pane deactivated but not closed. Both panes are
        /// cast to Caliburn.Micro's IDeactivate and IActivate, so a pane lacking these interfaces
        /// fails with InvalidCastException. A null pane fails on activation.
        /// </summary>
        public void ActivateItem(IWizardShellPane active)
        {
            if (this.ActiveItem != null)
            {
                ((IDeactivate)this.ActiveItem).Deactivate(false);
            }

            ActiveItem = active;
            ((IActivate)active).Activate();
        }
        public IWizardShellPane ActiveItem
        {
            get
            {
                return m_activeItem;
            }
            set
            {
                m_activeItem = value;
                NotifyOfPropertyChange(() => ActiveItem);
            }
        }

        public void MoveNext()
        {
            // The current pane's OnMovingNext hook runs before that pane is asked for its
            // successor.
            ActiveItem.OnMovingNext();
            this.ActivateItem(ActiveItem.GetNextMoveWizardPane());
        }

        public void MoveBack()
        {
            ActiveItem.OnMovingBack();

            var back = ActiveItem.GetBackMoveWizardPane();
            // A pane with no back target sends the wizard home instead of activating null.
            if (back == null)
            {
                MoveHome();
                return;
            }

            this.ActivateItem(back);
        }

        public void MoveHome()
        {
            m_CurrentPanel = 0;

            // Takes the first TwoWaySequential conductor returned by FindParents and steps it back
            // one item. Without such a parent, only the panel counter is reset.
            var p = this.FindParents<PowersoftSDK.UI.ViewModels.Shell.LocalizableConductor<IWizardShellPane>.Collection.TwoWaySequential>().FirstOrDefault();
            if (p != null)
            {
                p.MoveToPreviousItem();
            }

        }

        /// <summary>
        /// Forward navigation is never blocked here.
        /// </summary>
        public bool CanMoveNext()
        {
            return true;
        }

        /// <summary>
        /// internal method to get recursive childrens
        /// </summary>
        private IEnumerable<IWizardShellPane> getChildrenPane(IWizardShellPane parent)
        {
            // Walks depth-first, yielding each parent before its own children: children A (with
            // child A1) and B yield A, A1, B.
            foreach (var child in parent.Childrens)
            {
                yield return child;

                foreach (var c in getChildrenPane(child))
                {
                    yield return c;
                }

            }



        }
        /// <summary>
        /// Get all children panel of the shell (recursively)
        /// </summary>
        public override IEnumerable<IWizardShellPane> GetPanes()
        {

            // Only the descendants are returned; the root pane itself is not included.
            return getChildrenPane(this);

        }
        #endregion

        /// <summary>
        /// Process message coming from remote controller, Json.
        /// </summary>
        public void ProcessRemoteMessage(BaseRequest request)
        {
            // Invalid requests and any ID other than INIT_DSP are dropped without a response.
            if (!request.ValidateRequest())
            {
                return;
            }

            if (request.ID == RequestResponseID.INIT_DSP)
            {
                // A request with ID INIT_DSP that is not an InitRequest fails this cast with
                // InvalidCastException.
                this.initRemoteInitialization((InitRequest)request);

            }
        }

        /// <summary>
        /// Append message.
        /// </summary>
        public void UpdateResponse(int code, string message = null)
        {
            // The code always overwrites Result, while non-blank messages accumulate one per line.
            // For example, UpdateResponse(0, "a") then UpdateResponse(1, "b") leaves Result 1 and
            // Message "a", newline, "b", newline.
            this.InitResponse.Result = code;
            if (!string.IsNullOrWhiteSpace(message))
            {
                this.InitResponse.Message += message + Environment.NewLine;
            }
        }

        public event EventHandler<EventArgsWrapper<BaseResponse>> ProcessRemoteMessageCompleted;

        public void Send(bool completed = true)
        {
            // Trim removes the trailing newline that UpdateResponse leaves, so the example above
            // is sent as "a", newline, "b".
            this.InitResponse.Message = this.InitResponse.Message.Trim();

            //Invoke to ARmonia to communcate that we completed and send response.
            ProcessRemoteMessageCompleted?.Invoke(this, new EventArgsWrapper<BaseResponse>(InitResponse));

            // With completed false, the response is sent as a progress report, and the UI lock,
            // InitResponse and remote context stay in place for later updates.
            if(completed)
            {
                //TOGLI LOCK 
                IoC.Get<IShell>().DisableUserInteraction = false;
                // After this, UpdateResponse and Send throw until another INIT_DSP request creates
                // a new response.
                InitResponse = null;


                //Reset Remote.
                RemoteControllerContext.Istance.Reset();
            }

        }

        public bool ValidateRequest(RequestResponseID requestType, string json, out BaseRequest request)
        {
            bool returnValue = false;
            request = null;
            try
            {
                // Other request types return false with request left null. A request that
                // deserializes but fails validation is still returned through request, alongside
                // false.
                if (requestType == RequestResponseID.INIT_DSP)
                {
                    // If the JSON is the literal null, request becomes null and the
                    // ValidateRequest call throws. That exception, like any deserialization error,
                    // is logged and false is returned.
                    request = JsonConvert.DeserializeObject<InitRequest>(json);
                    returnValue = request.ValidateRequest();
                }

            }
            catch (Exception e)
            {
                LogManager.WriteError(e.GetLogMessage());

            }

            return returnValue;
        }
    }
}
