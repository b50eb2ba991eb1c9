/*
 * Turns a pair of bound values, an InitializationStatus and a flag, into the status message shown
 * to the user. The flag chooses between firmware-update wording and initialization wording. One
 * shared instance is exposed through Default, and conversion works in one direction only.
 */
using ArmoniaProManager.Plugin.DSPInit.Model;
using System;
using System.Windows.Data;

namespace ArmoniaProManager.Plugin.DSPInit.Converter
{
    public class StatusAndInitTypeToMessageMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// The nested holder class creates the shared instance the first time Default is read.
        /// </summary>
        private static class Instancer
        {
            public static readonly StatusAndInitTypeToMessageMultiConverter _Instance = new StatusAndInitTypeToMessageMultiConverter();
        }

        public static StatusAndInitTypeToMessageMultiConverter Default
        {
            get
            {
                return Instancer._Instance;
            }
        }

        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding must supply exactly two values: the status first, then the flag.
            if (value.Length != 2)
            {
                return Binding.DoNothing;
            }
            // The "as" casts give null when a value is missing or of another type, so a binding
            // that is not ready yet leaves the target unchanged.
            InitializationStatus? status = value[0] as InitializationStatus?;
            bool? type = value[1] as bool?;
            if (!type.HasValue || !status.HasValue)
            {
                return Binding.DoNothing;
            }
            else
            {
                // A true flag gives firmware-update messages. For example, Failed with true gives
                // "Firmware Update Failed", while Failed with false gives "Initialization Failed".
                if (type.Value)
                {
                    switch (status.Value)
                    {
                        case InitializationStatus.Failed:
                            return "Firmware Update Failed";
                        case InitializationStatus.Success:
                            return "Firmware Updated";
                    }
                }
                else
                {
                    switch (status.Value)
                    {
                        case InitializationStatus.Failed:
                            return "Initialization Failed";
                        case InitializationStatus.Success:
                            return "Successful Initialization";
                    }
                }
            }
            // Any status other than Failed or Success ends here, so the target keeps its previous
            // text.
            return Binding.DoNothing;
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
