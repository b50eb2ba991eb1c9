// Stand-in for the vendor SDK namespace PowersoftSDK.Windows.AttachedBehaviours, which can't be had: only the members this project calls.
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace PowersoftSDK.Windows.AttachedBehaviours;

public static class Localization
{
    public static readonly DependencyProperty CultureProperty = DependencyProperty.RegisterAttached("Culture", typeof(CultureInfo), typeof(Localization),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, (d, e) =>
        {
            if (d is FrameworkElement element && e.NewValue is CultureInfo culture) element.Language = XmlLanguage.GetLanguage(culture.IetfLanguageTag);
        }));
}
