using Velteto.CmcSwift.Domain.TestSetConfigs;

namespace Velteto.CmcSwift.Presentation.TemplateSelectors;

/// <summary>
/// A placeholder test set (one without serial number) gets PlaceholderTemplate, a real one TestSetTemplate.
/// </summary>
public class TestSetTemplateSelector : DataTemplateSelector
{
    public DataTemplate? TestSetTemplate { get; set; }

    public DataTemplate? PlaceholderTemplate { get; set; }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container) =>
        item is TestSet { IsPlaceholder: true } ? PlaceholderTemplate : TestSetTemplate;
}
