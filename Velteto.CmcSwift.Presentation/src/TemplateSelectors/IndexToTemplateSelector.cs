namespace Velteto.CmcSwift.Presentation.TemplateSelectors;

/// <summary>
/// Picks the template by the item's index (the item is the index, 0 to 2).
/// </summary>
public class IndexToTemplateSelector : DataTemplateSelector
{
    public DataTemplate? Template0 { get; set; }

    public DataTemplate? Template1 { get; set; }

    public DataTemplate? Template2 { get; set; }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container) => item switch
    {
        0 => Template0,
        1 => Template1,
        2 => Template2,
        _ => null,
    };
}
