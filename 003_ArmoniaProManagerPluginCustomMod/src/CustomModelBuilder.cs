/*
 * While the plugin is active, it shows its own root pane in the host shell's browser and adds its
 * assembly to Caliburn.Micro's AssemblySource so the framework can find this assembly's views.
 * Deactivation undoes both steps.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;

using PowersoftSDK.Plugins;
using PowersoftSDK.Windows.Plugins;

using ArmoniaProManager.Plugin.CustomModelBuilder.RootShell;
using PowersoftSDK.Audio.Entities;

namespace ArmoniaProManager.Plugin.CustomModelBuilder
{
	[PluginInformation("957F85D4-899A-471E-B5C5-19C51FB1CC8E", "Model builder", typeof(WPFPlugin), Signature = "657C1193AB5F67C7812ED26D13EF7E8AA41AA595BCE829C7F2B44D4C0FE5F81B9610C0596A31ECCA9605EB30460041BF184401B9F383FA755DFDD5B35C3C4765885ABCBA3EBED7B110B01C55453E98AC2835466D71E9BD3F016A59EB94DF3037C18923300B7F05450DED8346370796D7B60DA3CE7BB14D17C461AE649DAE378E")]
	public class CustomModelBuilder : WPFPlugin
	{
		private RootShellPaneViewModel m_Shell;

		private IAudioPluginHost m_host;
		protected IAudioPluginHost AudioHost { get { return m_host; } }

		protected CustomModelBuilder(IAudioPluginHost host)
			: base(host)
		{
			// A null host is rejected here, before the base class or this plugin stores it.
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}

			m_host = host;
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			// Each activation creates a new pane and keeps it in m_Shell, so that OnDeactivate
			// removes that same instance.
			IoC.Get<PowersoftSDK.UI.ViewModels.Shell.Shell>().Browser.Roots.Add(m_Shell = new RootShellPaneViewModel(m_host, this));
			AssemblySource.Instance.Add(GetType().Assembly);
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			PowersoftSDK.UI.ViewModels.Shell.Shell shell = IoC.Get<PowersoftSDK.UI.ViewModels.Shell.Shell>();
			shell.Browser.Roots.Remove(m_Shell);
			AssemblySource.Instance.Remove(GetType().Assembly);
		}

		public void Unload()
		{
			// Unloading follows the deactivation path.
			OnDeactivate();
		}
	}
}
