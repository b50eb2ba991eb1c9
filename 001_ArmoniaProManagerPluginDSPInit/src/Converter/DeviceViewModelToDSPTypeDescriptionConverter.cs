/*
 * Builds display text for a DeviceViewModel, starting from the description DspTypeHelper gives for
 * its DspType and adjusting it for three device types. A null value, or a value that is not a
 * DeviceViewModel, yields an empty string. The constructor is private, so Default returns the only
 * instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ArmoniaProManager.Plugin.DSPInit.Device;
using PowersoftSDK.ArmoniaProMan.Common.Converters;
using PowersoftSDK.Entities;

namespace ArmoniaProManager.Plugin.DSPInit.Converter
{
    /// <summary>
    /// Converter from Device View Model to trimmed DSPType description. Only to be used on Panels.
    /// On TTM panels, it also shows the hw revision
    /// </summary>
    public class DeviceViewModelToDSPTypeDescriptionConverter : IValueConverter
    {
        private DeviceViewModelToDSPTypeDescriptionConverter()
        {
        }

        public static DeviceViewModelToDSPTypeDescriptionConverter Default
        {
            get { return Instancer._Default; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var viewModel = value as DeviceViewModel;

            if (viewModel == null)
                return string.Empty;

            string dspDescription = DspTypeHelper.GetDescription(viewModel.DspType);

            // For this type the generic description is replaced outright by the model id, which is
            // passed to string.Format as the format string itself.
            if (viewModel.DspType == DspType.FlexaKMDanteMonoChannelAmp)
                dspDescription = string.Format(viewModel.ModelId);

            // Example: a UC6 device with IsDante set shows "<description> - Advanced", and one
            // without it shows "<description> - Basic".
            if (viewModel.DspType == DspType.FlexaUC6Amp)
                dspDescription = dspDescription + " - " + (viewModel.IsDante ? "Advanced" : "Basic");

            // The hardware revision comes from TTMModelToHardwareVersionConverter applied to the
            // model id and is appended after a single space. That call receives null for the
            // target type, the parameter and the culture.
            if (viewModel.DspType == DspType.TTMXccessMezzoV4)
                dspDescription = string.Format("{0} {1}",
                    dspDescription,
                    TTMModelToHardwareVersionConverter.Default.Convert(viewModel.ModelId, null, null, null));

            return dspDescription;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static class Instancer
        {
            internal static readonly DeviceViewModelToDSPTypeDescriptionConverter _Default =
                new DeviceViewModelToDSPTypeDescriptionConverter();
        }
    }
}
