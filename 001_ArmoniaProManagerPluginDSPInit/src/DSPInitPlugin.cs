/*
 * Plugin entry point that hooks the DSP initialization root pane into the host shell while the
 * plugin is active. The constructor keeps the host and also reads it as an
 * IArmoniaRelatedApplication. OnActivate builds a RootShellPaneViewModel, adds it to the shell
 * browser's roots, sets the preset root path from the host's reported path and registers this
 * assembly with Caliburn.Micro. OnDeactivate removes the pane and the assembly registration.
 * m_Shell carries the pane instance from activation to deactivation, so the same object is
 * removed.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using PowersoftSDK.Plugins;
using PowersoftSDK.Audio.Entities;
using PowersoftSDK.Windows.Plugins;
using ArmoniaProManager.Plugin.DSPInit.RootShell;
using PowersoftSDK.ArmoniaProMan.Common.Settings;

namespace ArmoniaProManager.Plugin.DSPInit
{
    [PluginInformation("FDF76502-1F07-492F-B43B-83EBD334DBD3", "DSP Initializer", typeof(WPFPlugin), Signature = "A63432EC639E1ADFB1109B2AAB1AD7440026DDC1B430CC4715351849D163DBBF781FE7F245874C6208D7DB4A622FD56608FB3A29FF137A19F765A6C7A2DA20F429B53158026F6DBE76BB0CE74E8432B5564CE162C94F4DE117074CF86E827602D3FC31F57D32B4C1657621E4B533883689F95D4978BB49FB9F2BD67A40FCEFF8")]
    public class DSPInitPlugin : WPFPlugin
    {
        #region members
        private RootShellPaneViewModel m_Shell;
        private IAudioPluginHost m_host;
        private PowersoftSDK.ArmoniaProMan.Common.Interfaces.IArmoniaRelatedApplication m_ArmoniaInformation;
        #endregion

        #region properties
        protected IAudioPluginHost AudioHost
        {
            get { return m_host; }
        }
        #endregion properties

        protected DSPInitPlugin(IAudioPluginHost host)
            : base(host)
        {
            // Check host conformance
            if (host == null)
            {
                throw new ArgumentNullException("host");
            }
            m_host = host;
            // This is a hard cast, so a host that does not implement IArmoniaRelatedApplication
            // makes construction fail with an InvalidCastException.
            m_ArmoniaInformation = (PowersoftSDK.ArmoniaProMan.Common.Interfaces.IArmoniaRelatedApplication)host;
        }

        #region Configuration is loaded

        /// <inheritdoc />
        protected override void OnConfigurationLoaded()
        {
            // Call base
            base.OnConfigurationLoaded();
        }
        #endregion Configuration is loaded

        #region Activation/Deactivation

        /// <summary>
        /// A new pane is created on every activation and stored in m_Shell, replacing any earlier
        /// one. The assembly is added to Caliburn.Micro's AssemblySource so that convention-based
        /// view lookup can find views such as RootShellPaneView.
        /// </summary>
        protected override void OnActivate()
        {
            // Carry on
            base.OnActivate();

            //Let's add the right panel
            IoC.Get<PowersoftSDK.UI.ViewModels.Shell.Shell>().Browser.Roots.Add(m_Shell = new RootShellPaneViewModel(m_host,this));

            //let's set the root path
            SettingsManager.Istance.PresetRootPath = m_ArmoniaInformation.ArmoniaPath;

            //Add us as an assembly source (logic proxies)
            AssemblySource.Instance.Add(this.GetType().Assembly);

        }

        protected override void OnDeactivate()
        {
            // Carry on
            base.OnDeactivate();
            //Remove our control sets
            IoC.Get<PowersoftSDK.UI.ViewModels.Shell.Shell>().Browser.Roots.Remove(m_Shell);
            //Remove us as an assembly source (logic proxies)
            AssemblySource.Instance.Remove(this.GetType().Assembly);

        }
        #endregion Activation/Deactivation

        #region Unload
        /// <summary>
        /// Plugin unload.
        /// </summary>
        public void Unload()
        {
            // Calls the base deactivation directly rather than this class's OnDeactivate override.
            base.OnDeactivate();
        }
        #endregion
    }
}
