// Stand-in for the vendor SDK namespace PowersoftSDK.Windows.Extensions, which can't be had: only the members this project calls.
using System;
using System.Windows;
using System.IO;
using System.Windows.Data;

namespace PowersoftSDK.Windows.Extensions;

public static class BindingExtensions
{
    public static BindingExpressionBase SetBinding(this FrameworkElement element, DependencyProperty property, string path, IValueConverter converter, object converterParameter, BindingMode mode) =>
        element.SetBinding(property, new Binding(path) { Converter = converter, ConverterParameter = converterParameter, Mode = mode });
}

public static class ResourceDictionaryExtensions
{
    public static bool TrySetSource(ResourceDictionary dictionary, string source)
    {
        try
        {
            dictionary.Source = new Uri(source, UriKind.RelativeOrAbsolute);
            return true;
        }
        catch (Exception e) when (e is IOException || e is UriFormatException || e is InvalidOperationException)
        {
            return false;
        }
    }
}
