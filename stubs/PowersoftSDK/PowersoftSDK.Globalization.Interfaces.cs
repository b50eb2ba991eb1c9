// Stand-in for the vendor SDK namespace PowersoftSDK.Globalization.Interfaces, which can't be had: only the members this project calls.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using PowersoftSDK.ComponentModel;

namespace PowersoftSDK.Globalization.Interfaces;

public interface ICultureHost
{
    CultureInfo Culture { get; set; }
    CultureInfo DefaultCulture { get; }
    event EventHandler<ValueChangedEventArgs<CultureInfo>> CultureChanged;
    ReadOnlyCollection<MeasureSystem> AvailableMeasureSystems { get; }
    MeasureSystem MeasureSystem { get; set; }
}
