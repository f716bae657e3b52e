using Velteto.CmcSwift.Domain.TestSetConfigs;

namespace Velteto.CmcSwift.Presentation.Converters;

/// <summary>
/// This converter converts a seleced binary contact type into a bool identifying wheter it is Dry or not.
/// </summary>
public class IsBinaryContactNotDryConverter : IValueConverter
{
    public static IsBinaryContactNotDryConverter Instance { get; } = new();

    /// <summary>
    /// A missing or non-contact value counts as dry, so the result is false.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        if(value is BinaryContactType type)
        {
            return type != BinaryContactType.Dry;
        }
        return false;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
