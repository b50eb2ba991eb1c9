/*
 * Supplies grid row-span values to the ConfigurationToBaseMultiConverter base class, which decides
 * which way case applies. A bridged master way spans 2 rows, while a bridged slave way and an
 * unbridged way span 1 row each. None of the three overrides reads the parameter, and Default
 * returns one shared instance.
 */
using PowersoftSDK.ArmoniaProMan.Common.Converters;

namespace ArmoniaProManager.Plugin.DSPInit.Converter
{
    public class ConfigurationToRowSpanMultiConverter: ConfigurationToBaseMultiConverter
    {
        public static ConfigurationToRowSpanMultiConverter Default { get { return Instancer._Instance; } }

        public ConfigurationToRowSpanMultiConverter() : base() { }

        protected override object ReturnForBridgedMasterWay(object parameter)
        {
            return 2;
        }

        protected override object ReturnForBridgedSlaveWay(object parameter)
        {
            return 1;
        }

        protected override object ReturnForUnbridgedWay(object parameter)
        {
            return 1;
        }

        private static class Instancer
        {
            public static readonly ConfigurationToRowSpanMultiConverter _Instance = new ConfigurationToRowSpanMultiConverter();
        }
    }
}
