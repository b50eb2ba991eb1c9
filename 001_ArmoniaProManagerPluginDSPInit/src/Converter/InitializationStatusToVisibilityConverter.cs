/*
 * Maps an InitializationStatus to a Visibility using a set of statuses fixed when the instance is
 * built. Default treats Success and Failed as visible, and VisibleIfFailed treats only Failed as
 * visible. A status outside the set, or a value that is not an InitializationStatus, falls back to
 * a Visibility given as the parameter, or to Collapsed when none is given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ArmoniaProManager.Plugin.DSPInit.Model;

namespace ArmoniaProManager.Plugin.DSPInit.Converter
{
    /// <summary>
    /// Returns the Visibility to be set according to the initialization status.
    /// </summary>
    public class InitializationStatusToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Statuses that force Visible. The field is set once by the private constructor, and
        /// Contains scans this small array on every conversion.
        /// </summary>
        private readonly IEnumerable<InitializationStatus> m_visibleStatuses;

        public static InitializationStatusToVisibilityConverter Default { get { return Instancer._Istance; } }
        public static InitializationStatusToVisibilityConverter VisibleIfFailed { get { return Instancer._VisibleIfFailed; } }

        private InitializationStatusToVisibilityConverter(IEnumerable<InitializationStatus> visibleStatuses)
        {
            this.m_visibleStatuses = visibleStatuses;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var status = value as InitializationStatus?;
            // The parameter has to be a boxed Visibility. A plain string such as "Hidden" gives
            // null here, and the Collapsed fallback then applies.
            var defaultVisibility = parameter as Visibility?;

            // Example with VisibleIfFailed: Failed gives Visible, Success with a Hidden parameter
            // gives Hidden, and Queued with no parameter gives Collapsed.
            if (status.HasValue && m_visibleStatuses.Contains(status.Value))
                return Visibility.Visible;

            if (defaultVisibility.HasValue)
                return defaultVisibility.Value;

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static class Instancer
        {
            internal static readonly InitializationStatusToVisibilityConverter _Istance = new InitializationStatusToVisibilityConverter(new[] {
                InitializationStatus.Success,
                InitializationStatus.Failed
            });

            internal static readonly InitializationStatusToVisibilityConverter _VisibleIfFailed = new InitializationStatusToVisibilityConverter(new[] {
                InitializationStatus.Failed
            });
        }
    }
}
