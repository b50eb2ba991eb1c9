// Stand-in for the vendor SDK namespace PowersoftSDK.ArmoniaProMan.Common.Converters, which can't be had: only the members this project calls.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace PowersoftSDK.ArmoniaProMan.Common.Converters;

// Reads a property of the attribute, found by type name, that marks an enum value; without it, the fallback.
public abstract class EnumToCustomAttributeConverter
{
    private readonly string m_attributeName;
    private readonly string m_propertyName;

    protected EnumToCustomAttributeConverter(string attributeName, string propertyName)
    {
        m_attributeName = attributeName;
        m_propertyName = propertyName;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
            return null;
        var field = value.GetType().GetField(value.ToString());
        var attribute = field?.GetCustomAttributes(false).FirstOrDefault(a => a.GetType().Name == m_attributeName);
        return attribute == null ? Fallback(value) : attribute.GetType().GetProperty(m_propertyName)?.GetValue(attribute);
    }

    protected virtual object Fallback(object value) => null;
}

public class EnumToDescriptionConverter : EnumToCustomAttributeConverter
{
    public static EnumToDescriptionConverter Default { get; } = new();

    public EnumToDescriptionConverter() : base("DescriptionAttribute", "Description")
    {
    }

    protected override object Fallback(object value) => value.ToString();
}

public class EnumToDefaultValueAttributeConverter : EnumToCustomAttributeConverter
{
    public static EnumToDefaultValueAttributeConverter Default { get; } = new();

    public EnumToDefaultValueAttributeConverter() : base("DefaultValueAttribute", "Value")
    {
    }
}

public class EnumToColorAttributeConverter : EnumToCustomAttributeConverter
{
    public static EnumToColorAttributeConverter Default { get; } = new();

    public EnumToColorAttributeConverter() : base("ColorAttribute", "Color")
    {
    }
}

public class EnumToHardwareSensitivityConverter : EnumToCustomAttributeConverter
{
    public static EnumToHardwareSensitivityConverter Default { get; } = new();

    public EnumToHardwareSensitivityConverter() : base("HardwareSensitivityAttribute", "Sensitivity")
    {
    }
}

// Gives a row of the Loto way table its value by how the way is bridged: values[0] the way index, values[1] its configuration.
public abstract class ConfigurationToBaseMultiConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values == null || values.Length < 2 || values[0] is not int index || values[1] is not Model.WayConfiguration)
            return ReturnForUnbridgedWay(parameter);
        return index % 2 == 0 ? ReturnForBridgedMasterWay(parameter) : ReturnForBridgedSlaveWay(parameter);
    }

    protected abstract object ReturnForBridgedMasterWay(object parameter);
    protected abstract object ReturnForBridgedSlaveWay(object parameter);
    protected abstract object ReturnForUnbridgedWay(object parameter);
}

public static class DspTypeHelper
{
    // The text that marks the type, or its name.
    public static string GetDescription(Entities.DspType dspType) => (string)EnumToDescriptionConverter.Default.Convert(dspType, null, null, null);
}
