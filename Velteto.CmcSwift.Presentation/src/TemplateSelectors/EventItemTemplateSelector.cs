using Velteto.CmcSwift.Domain.TestResults;

namespace Velteto.CmcSwift.Presentation.TemplateSelectors;

/// <summary>
/// Overload events get OverloadEventTemplate, binary input events (the effects) EffectEventTemplate, every other
/// event (start, stop, outputs, operator input: the causes) CauseEventTemplate.
/// </summary>
public class EventItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate? CauseEventTemplate { get; set; }

    public DataTemplate? EffectEventTemplate { get; set; }

    public DataTemplate? OverloadEventTemplate { get; set; }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container) =>
        (item as EventItem)?.EventItemType switch
        {
            EventItemType.OverloadActive or EventItemType.OverloadNotActive => OverloadEventTemplate,
            EventItemType.BinaryInputClose or EventItemType.BinaryInputOpen => EffectEventTemplate,
            _ => CauseEventTemplate,
        };
}
