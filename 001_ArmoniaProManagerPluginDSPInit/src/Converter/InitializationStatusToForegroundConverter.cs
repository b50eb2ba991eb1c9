/*
 * Picks a foreground brush for an InitializationStatus from a list of brushes passed as the
 * converter parameter: index 0 for Failed and index 1 for Success. Any other status, a missing
 * status, or a parameter that is not an IList<Brush> returns Binding.DoNothing, so the target
 * keeps its current brush. The constructor is private and Default returns the single instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using ArmoniaProManager.Plugin.DSPInit.Model;

namespace ArmoniaProManager.Plugin.DSPInit.Converter
{
    /// <summary>
    /// Returns the Brush to be used as Foreground color
    /// Parameter: IList[Brush] of length 2, where the first is Failure and the second is Success
    /// </summary>
    public class InitializationStatusToForegroundConverter : IValueConverter
    {
        public static InitializationStatusToForegroundConverter Default { get { return Instancer._Istance; } }

        private InitializationStatusToForegroundConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The list must hold two brushes before a Success value arrives, because index 1 is
            // read directly and a shorter list throws from the indexer.
            var availableBrushes = parameter as IList<Brush>;
            var status = value as InitializationStatus?;

            if (!status.HasValue || availableBrushes == null)
                return Binding.DoNothing;

            switch (status.Value)
            {
                case InitializationStatus.Failed:
                    return availableBrushes[0];
                case InitializationStatus.Success:
                    return availableBrushes[1];
                // Queued, and any enum value not listed here, fall through to DoNothing instead of
                // selecting a brush.
                case InitializationStatus.Queued:
                default:
                    return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static class Instancer
        {
            internal static readonly InitializationStatusToForegroundConverter _Istance = new InitializationStatusToForegroundConverter();
        }
    }
}
