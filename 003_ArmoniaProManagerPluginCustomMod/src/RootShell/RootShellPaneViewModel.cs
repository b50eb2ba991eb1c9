using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using Caliburn.Micro;

using PowersoftSDK.Audio.Entities;
using ArmoniaProManager.Plugin.CustomModelBuilder.Localization;
using PowersoftSDK.UI.ViewModels.Shell;
using PowersoftSDK.UI.ViewModels.WizardShell;
using PowersoftSDK.MVVM.Windows.Extensions;
using PowersoftSDK.Globalization;
using PowersoftSDK.UI.WizardShell;
using PowersoftSDK.ArmoniaProMan.Common.Model;

using ArmoniaProManager.Plugin.CustomModelBuilder.Shell.Panes.ViewModels;
using PowersoftSDK.ArmoniaProMan.Common.Settings;
using PowersoftSDK.WebSDK.OEM.Interfaces;
using PowersoftSDK.WebSDK.OEM.Models.CompaniesAggregations;


namespace ArmoniaProManager.Plugin.CustomModelBuilder.RootShell
{
	/// <summary>
	/// The view model of the <see cref="RootShellPaneView"/>
	/// </summary>
	public class RootShellPaneViewModel : RootShellPane
	{
		private int m_CurrentPanel;

		private readonly CustomModelBuilder m_plugin;

		public List<WizardShellPane> Panels { get { return m_panels; } }

		#region AudioHost
		/// <summary>
		/// Host
		/// </summary>
		private readonly IAudioPluginHost m_host;

		#region Properties

		/// <summary>
		/// The plugin host
		/// </summary>
		private IAudioPluginHost AudioHost { get { return m_host; } }
		#endregion
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="RootShellPaneViewModel"/> class.
		/// </summary>
		/// <param name="host">The plugin host.</param>
		/// <param name="plugin">The plugin entity</param>
		[ImportingConstructor]
		public RootShellPaneViewModel(IAudioPluginHost host, CustomModelBuilder plugin)
			: base(Guid.Parse("75352BBB-6EB2-4E43-BA8A-F22D761B74D0"))
		{
			if (host == null)
			{
				throw new InvalidOperationException(LocalizationManager.GetResource<string>(Helper.LocalizationSource, "Error_InvalidApplicationHost"));
			}

			m_host = host;
			m_plugin = plugin;

			m_CurrentPanel = 0;

			this.SetLocalized(x => x.DisplayName, Helper.LocalizationSource, "SelectSteps_DisplayName", null);
			this.SetLocalized(x => x.Description, Helper.LocalizationSource, "SelectSteps_Description", null);

			m_panels = new List<WizardShellPane>();
			m_panels.Add(new ModelList(this,m_host));
			m_panels.Add(new NewModel(this, m_host));

			IoC.Get<IOemLoginManager>().WorkspaceChanged += RootShellPaneViewModel_WorkspaceChanged;
		}

		private List<WizardShellPane> m_panels;
		
		/// <summary>
		/// The current panel.
		/// </summary>
		private WizardShellPane m_SelectedPanel;

		/// <summary>
		/// Gets a value indicating the current panel
		/// </summary>
		/// <value>The current panel.</value>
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

		private void RootShellPaneViewModel_WorkspaceChanged(object sender, BusinessCompanyUserRole e)
		{
			MoveHome();
		}

		#region Overrides
		/// <summary>
		/// Called when initializing.
		/// </summary>
		protected override void OnActivate()
		{
			base.OnActivate();

			IoC.Get<PowersoftSDK.UI.ViewModels.Shell.Shell>();

			SettingsManager.Istance.EnsureSettingsPath();

			ActivateItem(m_panels[m_CurrentPanel]);
		}
		#endregion 

		#region Methods
		private WizardShellPane m_activeItem;
		/// <summary>
		/// Activates the item.
		/// </summary>
		/// <param name="active">The active.</param>
		protected void ActivateItem(WizardShellPane active)
		{
			if (ActiveItem != null)
			{
				ActiveItem.Deactivate(false);
			}

			ActiveItem = active;
			active.Activate();
		}

		public WizardShellPane ActiveItem { 
			get{ return m_activeItem; }
			set {
				m_activeItem = value;
				NotifyOfPropertyChange(()=> ActiveItem);
			}
		}

		public void MoveNext()
		{
			m_CurrentPanel++;
			ActivateItem(m_panels[m_CurrentPanel]);
		}

		public void MoveBack()
		{
			ActiveItem.OnMovingBack();

			if (m_CurrentPanel > 0)
			{
				if (m_CurrentPanel >= 2)
				{
					// manage back button on new model panel, re ask the initial question(the selected one)
					m_CurrentPanel = 0;
				}
				else
				{
					m_CurrentPanel--;
				}

				ActivateItem(m_panels[m_CurrentPanel]);
			}
			else
			{
				MoveHome();
			}
		}

		public void MoveHome()
		{
			m_CurrentPanel = 0;

			// ri-mi assicuro che siamo posizionati sulla schermata principale cosi da poter gestire anche il movimento con il tasto "home"
			var parent = this.FindParents<LocalizableConductor<IWizardShellPane>.Collection.TwoWaySequential>().FirstOrDefault();
			if (parent != null)
			{
				parent.MoveToPreviousItem();
			}
		}

		public bool CanMoveNext()
		{
			return Panels.Any(p => p.IsNecessary());
		}

		public override IEnumerable<IWizardShellPane> GetPanes()
		{
			return Panels;
		}
		#endregion
	}
}
