// Stand-in for the vendor SDK namespace PowersoftSDK.MVVM.Interfaces, which can't be had: only the members this project calls.
using System.Globalization;
using PowersoftSDK.Globalization;

namespace PowersoftSDK.MVVM.Interfaces;

public interface ILocalizationService
{
    T GetResource<T>(LocalizationSource source, string key, CultureInfo culture = null);
    T GetResource<T>(TextKey key, CultureInfo culture = null);
}
