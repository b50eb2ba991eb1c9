/*
 * Shows a gain control only for a bridged way. A WayMode of Bridged gives Visible, while any other
 * mode, a null value or a non-WayMode value gives Hidden. Hidden, unlike Collapsed, keeps the
 * element's layout space. Default returns one shared instance, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PowersoftSDK.ArmoniaProMan.Common.Model;

namespace ArmoniaProManager.Plugin.DSPInit.Converter
{
    public class OutputModeToGainVisibilityConverter : IValueConverter
    {
        public static OutputModeToGainVisibilityConverter Default { get { return Instancer._Instance; } }

        public OutputModeToGainVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var outputMode = value as WayMode?;

            if (!outputMode.HasValue)
                return Visibility.Hidden;

            return outputMode.Value == WayMode.Bridged ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static class Instancer
        {
            internal static readonly OutputModeToGainVisibilityConverter _Instance = new OutputModeToGainVisibilityConverter();
        }
    }
}
