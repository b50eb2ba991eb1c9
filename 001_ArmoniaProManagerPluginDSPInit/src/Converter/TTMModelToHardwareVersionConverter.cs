/*
 * Maps a model identifier string to a short hardware-version label for display. It matches the
 * value's ToString exactly, including case. Values it does not recognise pass through unchanged.
 * One shared instance is exposed through Default, and conversion works in one direction only.
 */
using System;
using System.Windows.Data;

namespace ArmoniaProManager.Plugin.DSPInit.Converter
{
    public class TTMModelToHardwareVersionConverter : IValueConverter
    {
        private static class Instancer
        {
            public static readonly TTMModelToHardwareVersionConverter _Instance = new TTMModelToHardwareVersionConverter();
        }

        public static TTMModelToHardwareVersionConverter Default
        {
            get
            {
                return Instancer._Instance;
            }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value leaves the binding target unchanged instead of showing an empty label.
            if (value == null)
            {
                return Binding.DoNothing;
            }
            // For example, "DTTM12K4-TTM12K4_ND" becomes "12K4 A". The "_ND" suffix adds " A" to
            // the label.
            switch (value.ToString())
            {
                case "DTTM8K4-TTM12K4":
                    return "8K4";
                case "DTTM12K4-TTM12K4":
                    return "12K4";
                case "DTTM8K4-TTM12K4_ND":
                    return "8K4 A";
                case "DTTM12K4-TTM12K4_ND":
                    return "12K4 A";
                // This returns the original object, not its string, so a non-string value reaches
                // the target as it is.
                default:
                    return value;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
