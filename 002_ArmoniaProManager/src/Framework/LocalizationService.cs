/*
 * Exposes LocalizationManager lookups as an exported service. A null culture means the calling
 * thread's current culture, and the TextKey overload splits the key into its source and name.
 */
using System.ComponentModel.Composition;
using System.Globalization;
using System.Threading;
using PowersoftSDK.Globalization;
using PowersoftSDK.MVVM.Interfaces;

namespace ArmoniaProManager.Framework;

[Export(typeof(ILocalizationService))]
public class LocalizationService : ILocalizationService
{
	public T GetResource<T>(LocalizationSource source, string key, CultureInfo culture = null)
	{
		return LocalizationManager.GetResource<T>(source, key, culture ?? Thread.CurrentThread.CurrentCulture);
	}

	public T GetResource<T>(TextKey k, CultureInfo culture = null)
	{
		return GetResource<T>(k.LocalizationSource, k.Key, culture);
	}
}
