using PowersoftSDK.Windows.Skinning;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace ArmoniaProManager.SplashScreen
{
	/// <summary>
	/// Static class extension for Skin
	/// </summary>
	internal static class SkinExtension
	{
		/// <summary>
		/// The Extension which uses reflection to get the private method called GetResources from PowersoftSDK the method gets the resource dictionaries from the Skin instance
		/// </summary>
		/// <param name="args">Additional arguments to the method if any</param>
		public static IEnumerable<ResourceDictionary> ExGetResources(this Skin skin, params object[] args)
		{

			var dictionariesSource = skin.GetType().GetMethod("GetResources", BindingFlags.Instance | BindingFlags.NonPublic);

			return dictionariesSource == null
				? new List<ResourceDictionary>()
				: dictionariesSource.Invoke(skin, args) as IEnumerable<ResourceDictionary>;

		}
	}
}
