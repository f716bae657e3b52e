namespace Velteto.CmcSwift.Presentation.Controls;

/// <summary>
/// Binding a property of a view built in code, in a chain of calls.
/// </summary>
public static class BindableObjectExtensions
{
    public static T Binding<T>(this T bindable, BindableProperty property, string path, string? stringFormat = null,
        IValueConverter? converter = null) where T : BindableObject
    {
        bindable.SetBinding(property, new Binding(path, converter: converter, stringFormat: stringFormat));
        return bindable;
    }
}
