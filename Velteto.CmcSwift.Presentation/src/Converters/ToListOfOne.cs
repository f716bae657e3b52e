namespace Velteto.CmcSwift.Presentation.Converters;

/// <summary>
/// This converter is used to convert a given object into a list with one item
/// </summary>
public class ToListOfOne : IValueConverter
{
    public static ToListOfOne Instance { get; } = new();

    /// <summary>
    /// Wraps any value, including null, in a one-element array so it can bind where a collection is
    /// required.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture) => new object[] { value };

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
