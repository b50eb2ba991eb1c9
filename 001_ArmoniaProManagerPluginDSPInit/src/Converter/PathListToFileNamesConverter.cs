/*
 * Turns a sequence of path strings into a new list of their file-name parts using
 * Path.GetFileName. For example, C:\fw\a.bin becomes a.bin. A value that is not an
 * IEnumerable<string> returns Binding.DoNothing. Default returns one shared instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;

namespace ArmoniaProManager.Plugin.DSPInit.Converter
{
    public class PathListToFileNamesConverter : IValueConverter
    {
        public static PathListToFileNamesConverter Default { get { return Instancer._Instance; } }

        public PathListToFileNamesConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var paths = value as IEnumerable<string>;
            // ToList takes a snapshot, so later edits to the source collection show only when the
            // binding evaluates again. A path that ends in a separator maps to an empty name.
            if (paths != null)
                return paths.Select(Path.GetFileName).ToList();

            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static class Instancer
        {
            internal static readonly PathListToFileNamesConverter _Instance = new PathListToFileNamesConverter();
        }
    }
}
