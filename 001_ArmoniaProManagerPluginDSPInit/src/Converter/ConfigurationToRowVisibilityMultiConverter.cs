using System.Windows;
using PowersoftSDK.ArmoniaProMan.Common.Converters;

namespace ArmoniaProManager.Plugin.DSPInit.Converter
{
    /// <summary>
    /// Converter for the VU Meters. According to the current configuration selected and to the row requesting the information,
    /// it returns a Visibility status (VISIBLE or COLLAPSED)
    /// </summary>
    public class ConfigurationToRowVisibilityMultiConverter: ConfigurationToBaseMultiConverter
    {
        public static ConfigurationToRowVisibilityMultiConverter Default { get { return Instancer._Instance; } }

        public ConfigurationToRowVisibilityMultiConverter() : base() { }

        protected override object ReturnForBridgedMasterWay(object parameter)
        {
            return Visibility.Visible;
        }

        protected override object ReturnForBridgedSlaveWay(object parameter)
        {
            return Visibility.Collapsed;
        }

        protected override object ReturnForUnbridgedWay(object parameter)
        {
            return Visibility.Visible;
        }

        private static class Instancer
        {
            public static readonly ConfigurationToRowVisibilityMultiConverter _Instance = new ConfigurationToRowVisibilityMultiConverter();
        }
    }
}
