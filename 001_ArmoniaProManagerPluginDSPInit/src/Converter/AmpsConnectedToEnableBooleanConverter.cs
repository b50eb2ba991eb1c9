/*
 * WPF value converter that turns an amplifier count into an enable flag: true when the bound value
 * is an int no greater than two, false otherwise. One shared instance is exposed through Default
 * and held in the nested static class. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ArmoniaProManager.Plugin.DSPInit.Converter
{
    public class AmpsConnectedToEnableBooleanConverter: IValueConverter
    {
        private const int MAX_AMPLIFIERS_SUPPORTED = 2;

        public static AmpsConnectedToEnableBooleanConverter Default { get { return Instancer._Instance; } }

        public AmpsConnectedToEnableBooleanConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as int? cast yields null for a null value or any non-int box, such as a long or
            // a string, so those give false. Examples: 0, 1 and 2 give true, 3 gives false, and a
            // negative count also gives true.
            var ampCounter = value as int?;

            return ampCounter.HasValue && ampCounter.Value <= MAX_AMPLIFIERS_SUPPORTED;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static class Instancer
        {
            internal static readonly AmpsConnectedToEnableBooleanConverter _Instance = new AmpsConnectedToEnableBooleanConverter();
        }
    }
}
