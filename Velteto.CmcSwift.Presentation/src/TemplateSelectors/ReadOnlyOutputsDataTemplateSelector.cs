using Velteto.CmcSwift.Applications.DataModels;

namespace Velteto.CmcSwift.Presentation.TemplateSelectors;

/// <summary>
/// The read-only values of a state's system (the carousel's pages): powers, or the secondary values.
/// </summary>
public class ReadOnlyOutputsDataTemplateSelector : DataTemplateSelector
{
    public DataTemplate? PowersTemplate { get; set; }

    public DataTemplate? SecondaryTemplate { get; set; }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container) =>
        item is PowersOutputValuesModel ? PowersTemplate : SecondaryTemplate;
}
