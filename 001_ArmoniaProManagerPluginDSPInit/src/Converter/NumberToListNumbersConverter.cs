/*
 * Builds a List<int> whose length comes from the converter parameter; the bound value is ignored.
 * Each of the three shared instances fixes a mode: Same repeats 1, Progressive counts up from 1,
 * and Regressive counts down from 1. With no parameter, the length is 1 for Same and 11 for the
 * other two modes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace ArmoniaProManager.Plugin.DSPInit.Converter
{
    public class NumberToListNumbersConverter : IValueConverter
    {
        /// <summary>
        /// Set only by the private constructor, so the mode of each of the three Instancer
        /// instances never changes.
        /// </summary>
        private NumberToListMode m_mode; 

        public static NumberToListNumbersConverter Progressive
        {
            get { return Instancer._Progressive; }
        }

        public static NumberToListNumbersConverter Regressive
        {
            get { return Instancer._Regressive; }
        }

        public static NumberToListNumbersConverter Same
        {
            get { return Instancer._Same; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            const int start = 1;

            int? end = null;
            // The parameter's text goes through int.Parse, so non-numeric text throws a
            // FormatException. A zero or negative length skips the loop and returns an empty list.
            if (parameter != null)
                end = int.Parse(parameter.ToString());

            var list = new List<int>();
            switch (m_mode)
            {
                case NumberToListMode.SAME:
                    // Example: parameter "3" gives [1, 1, 1], and no parameter gives [1].
                    int sameLength = end ?? 1;

                    for (int i = 0; i < sameLength; i++)
                        list.Add(start);
                    break;

                case NumberToListMode.PROGRESSIVE:
                    // The default length is start + 10, which is 11, so no parameter gives 1
                    // through 11. Parameter "4" gives [1, 2, 3, 4].
                    int progrLength = end ?? start + 10;
                    for (int i = 0; i < progrLength; i++)
                        list.Add(start + i);
                    break;

                case NumberToListMode.REGRESSIVE:
                    // Values go below 1 and into negatives. Parameter "4" gives [1, 0, -1, -2],
                    // and the default 11 items run down to -9.
                    int regrLength = end ?? start + 10;
                    for (int i = 0; i < regrLength; i++)
                        list.Add(start - i);
                    break;

                default:
                    // Reached only if m_mode holds a value other than the three handled members.
                    throw new ArgumentOutOfRangeException();
            }

            return list;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private NumberToListNumbersConverter(NumberToListMode mode)
        {
            m_mode = mode;
        }

        private static class Instancer
        {
            internal static readonly NumberToListNumbersConverter _Same = new NumberToListNumbersConverter(NumberToListMode.SAME);
            internal static readonly NumberToListNumbersConverter _Progressive = new NumberToListNumbersConverter(NumberToListMode.PROGRESSIVE);
            internal static readonly NumberToListNumbersConverter _Regressive = new NumberToListNumbersConverter(NumberToListMode.REGRESSIVE);
        }
    }
}
