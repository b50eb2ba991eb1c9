/*
 * Splash screen, exported as a non-shared splash implementation. The constructor fills its texts
 * from the host's application info. Activation starts a background task that scans the host's
 * plugins directory and reports counts in PrimaryMessage. It then switches to the UI thread to
 * merge two dictionaries into the application resources: a flattened copy of the first skin's
 * resources minus the keys in m_keysToRemove, then an override style dictionary. Finally it closes
 * the splash.
 */
using Caliburn.Micro;
using PowersoftSDK.MVVM.Windows.Extensions;
using PowersoftSDK.Plugins;
using PowersoftSDK.UI.SplashScreen;
using PowersoftSDK.Windows.Extensions;
using PowersoftSDK.Windows.Plugins;
using PowersoftSDK.Windows.Skinning;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Application = System.Windows.Application;

namespace ArmoniaProManager.SplashScreen
{
	[Export(typeof(ISplashScreen))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public sealed class ViewModel : PowersoftSDK.UI.ViewModels.SplashScreen.SplashScreen
	{

		private readonly Model.Host m_Host;

		/// <summary>
		/// Keys are compared as strings in removeFromMergedDictionary, so the RadioButton entry is
		/// matched through the full type name returned by ToString.
		/// </summary>
		private readonly HashSet<string> m_keysToRemove = new HashSet<string>
		{
			typeof(System.Windows.Controls.RadioButton).ToString(),
			"ArmoniaBlackTheme"
		};


		/// <summary>
		/// The composable constructor.
		/// </summary>
		[ImportingConstructor]
		public ViewModel(Model.Host host)
			: base(host)
		{
			m_Host = host;

			this.DisplayName = host.Info.Name;

			// Need trim to remove the last part of the string that for some reason is empty
			ApplicationState = host.Info.VersionSuffix.Trim();

			this.SetLocalized(x => x.ApplicationVersion, Localization.Helper.LocalizationSource, Localization.TextKeys.WindowSplashVersionFormat, null, host.Info.Version.ToString(3), host.Info.VersionSuffix);

			this.SetLocalized(x => x.ApplicationRevision, Localization.Helper.LocalizationSource, Localization.TextKeys.WindowSplashRevisionFormat, null, host.Info.Version.Revision);

			this.SetLocalized(x => x.ApplicationDescription, Localization.Helper.LocalizationSource, Localization.TextKeys.WindowSplash_SubTitle);

			this.SetLocalized(x => x.Disclaimer, Localization.Helper.LocalizationSource, Localization.TextKeys.WindowSplashDescription);

			this.SetLocalized(x => x.Copyright, Localization.Helper.LocalizationSource, Localization.TextKeys.WindowSplashCopyrightFormat, null, CompanyName, host.Info.CopyrightStartDate.Year, host.Info.CopyrightEndDate.Year);


		}

		protected override void OnActivate()
		{
			base.OnActivate();

			Task.Factory.StartNew(() =>
			{

				PrimaryMessage = "Searching for protocol plug-ins...";
				// The plugin arrays are only counted for the progress text, and the second output
				// of each search is discarded.
				var phl = PluginManager.FindPlugins<ProtocolHandlerPlugin>(m_Host.PluginsDirectory, out string[] _).ToArray();
				PrimaryMessage = $"Searching for protocol plug-ins... ({phl.Length} found)";

				PrimaryMessage = "Searching for model plug-ins...";
				var mdl = PluginManager.FindPlugins<EntityModelPlugin>(m_Host.PluginsDirectory, out string[] _).ToArray();
				PrimaryMessage = $"Searching for model plug-ins... ({mdl.Length} found)";

				PrimaryMessage = "Searching for other plug-ins...";

				var uix = PluginManager.FindPlugins<WPFPlugin>(m_Host.PluginsDirectory, out string[] _).ToArray();
				var ext = PluginManager.FindPlugins<CustomEntityModelPlugin>(m_Host.PluginsDirectory, out string[] _).ToArray();
				var wpf = PluginManager.FindPlugins<SkinPlugin>(m_Host.PluginsDirectory, out string[] _).ToArray();

				// For example, 2, 1 and 3 found plug-ins give "(6 found)".
				PrimaryMessage = $"Searching for other plug-ins... ({uix.Length + ext.Length + wpf.Length} found)";

				Execute.OnUIThread(() =>
				{
					var skin = removeArmoniaTemplate(SkinManager.Skins.FirstOrDefault());

					// The override dictionary is added after the skin because later merged
					// dictionaries win in WPF lookup, so its styles replace skin styles with the
					// same key.
					Application.Current.Resources.MergedDictionaries.Add(skin);

					var skinOverridden = new ResourceDictionary();
					string path = $"pack://application:,,,/{Assembly.GetExecutingAssembly().GetName().Name};component/Resources/ArmoniaSkinOverrideStyles.xaml";
					ResourceDictionaryExtensions.TrySetSource(skinOverridden, path);
					Application.Current.Resources.MergedDictionaries.Add(skinOverridden);
				});

				TryClose();
			});
		}


		private ResourceDictionary removeArmoniaTemplate(Skin source)
		{

			var toret = new ResourceDictionary();

			// With no skin loaded, an empty dictionary is returned, and merging it has no effect.
			if (source == null) return toret;

			var dictionaries = source.ExGetResources();

			foreach (var md in dictionaries)
			{
				removeFromMergedDictionary(md, ref toret);
			}

			return toret;
		}

		/// <summary>
		/// Copies every key not in m_keysToRemove into toReturn, then recurses into nested merged
		/// dictionaries. Assignment overwrites, so a key met later, in a nested or a later
		/// dictionary, replaces the earlier copy.
		/// </summary>
		private void removeFromMergedDictionary(ResourceDictionary mergedDictionary, ref ResourceDictionary toReturn)
		{
			foreach (var key in mergedDictionary.Keys)
			{
				if (!m_keysToRemove.Contains(key.ToString()))
				{
					// A failure while reading or storing one entry is written to the console, and
					// only that entry is skipped.
					try
					{
						var value = mergedDictionary[key];
						toReturn[key] = value;

					}
					catch (Exception e)
					{
						Console.WriteLine(e);
					}
				}
			}

			foreach (var ns in mergedDictionary.MergedDictionaries)
			{
				removeFromMergedDictionary(ns, ref toReturn);
			}
		}
	}
}
