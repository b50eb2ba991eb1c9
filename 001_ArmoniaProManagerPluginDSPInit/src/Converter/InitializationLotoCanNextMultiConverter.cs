using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Data;
using ArmoniaProManager.Plugin.DSPInit.Device;

namespace ArmoniaProManager.Plugin.DSPInit.Converter
{
    /// <summary>
    /// This converter manages the condition to let the user go from Loto to Can Configuration Screen.
    /// There are 2 cases:
    /// 1) The device has already a Loto Address, then it is valid every Loto that he provides
    /// 2) The device has no Loto address, then i need to also wait for the LotoAddress NewText
    /// </summary>
    public class InitializationLotoCanNextMultiConverter : IMultiValueConverter
    {
        public static InitializationLotoCanNextMultiConverter Default { get { return Instancer._Instance; } }

        public InitializationLotoCanNextMultiConverter()
        {
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length != 6)
                return Binding.DoNothing;

            var connectedDevice = values[0];
            bool connectedDeviceHaveLotoAddress = (bool) values[1];
            bool lotoSoftwareToggleChecked = (bool) values[2];
            bool lotoEditingLocked = (bool) values[3];
            bool canRequiredByUser = (bool) values[4];
            string lotoNewText = (string) values[5];

            if (connectedDeviceHaveLotoAddress && connectedDevice != null)
                return true;

            if (!lotoEditingLocked)
                return false;

            if (!lotoSoftwareToggleChecked && connectedDevice == null)
                return false;

            if (canRequiredByUser)
                return true;

            return !string.IsNullOrWhiteSpace(lotoNewText)
                && lotoNewText.Length <= 8
                && Regex.IsMatch(lotoNewText, @"^[A-Za-z0-9]+$");
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static class Instancer
        {
            internal static readonly InitializationLotoCanNextMultiConverter _Instance = new InitializationLotoCanNextMultiConverter();
        }
    }
}
