using Velteto.CmcSwift.Domain.TestSequence;

namespace Velteto.CmcSwift.Presentation.TemplateSelectors;

/// <summary>
/// Picks the input template of a state's setting by its mode: balanced and fault settings have their own, every
/// other setting (direct) shows its output values.
/// </summary>
public class AnalogSettingTemplateSelector : DataTemplateSelector
{
    public DataTemplate? DirectTemplate { get; set; }

    public DataTemplate? V3BalancedTemplate { get; set; }

    public DataTemplate? V3I3BalancedTemplate { get; set; }

    public DataTemplate? V3I3FaultTemplate { get; set; }

    public DataTemplate? I3FaultTemplate { get; set; }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container) => item switch
    {
        V3I3BalancedSetting => V3I3BalancedTemplate,
        V3BalancedSetting => V3BalancedTemplate,
        V3I3FaultSetting => V3I3FaultTemplate,
        I3FaultSetting => I3FaultTemplate,
        _ => DirectTemplate,
    };
}
