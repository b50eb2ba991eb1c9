// Stand-in for the vendor SDK namespace PowersoftSDK.Controls.Converters, which can't be had: only the members this project calls.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace PowersoftSDK.Controls.Converters;

public class CultureToFlowDirectionConverter : IValueConverter
{
    public static CultureToFlowDirectionConverter Default { get; } = new();
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is CultureInfo c && c.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
}

public class UriToImageSourceConverter : IValueConverter
{
    public static UriToImageSourceConverter Default { get; } = new();
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is Uri uri ? new BitmapImage(uri) : null;
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
}

[AttributeUsage(AttributeTargets.Field)]
public class WidthHeightAttribute : Attribute
{
    public WidthHeightAttribute(double width, double height)
    {
        Width = width;
        Height = height;
    }

    public double Width { get; }
    public double Height { get; }
}

// Reads the WidthHeight attribute of an enum value: its width, its height or their ratio (null when the value has none).
public class EnumToWidthHeightAttributeConverter
{
    private readonly Func<WidthHeightAttribute, double> m_select;

    private EnumToWidthHeightAttributeConverter(Func<WidthHeightAttribute, double> select) => m_select = select;

    public static EnumToWidthHeightAttributeConverter GetRatio { get; } = new(a => a.Width / a.Height);
    public static EnumToWidthHeightAttributeConverter GetWidth { get; } = new(a => a.Width);
    public static EnumToWidthHeightAttributeConverter GetHeight { get; } = new(a => a.Height);

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var attribute = value?.GetType().GetField(value.ToString())?.GetCustomAttribute<WidthHeightAttribute>();
        return attribute == null ? null : (object)m_select(attribute);
    }
}
